/*
 * Binds a cube menu item's text and value to its button. Each tap passes the button to the parent
 * screen's Select and then raises WindowHide. The screens compare the button's value, for example
 * against "Back".
 */
using UnityEngine;
using System.Collections.Generic;
using Caltevex;

/// <summary>
/// Предмет меню.
/// </summary>
public class CubeItemMenu : MonoBehaviour {
	public string text;
	string _text;
	public string value;
	string _value;
	UIButton button;
	CubeItem cubeItem;
	
	void Awake () {
		if (Application.isPlaying) {
			Init ();
			// Copies this object's trigger entries onto the button, so its pointer events call the
			// same handlers.
			List<UnityEngine.EventSystems.EventTrigger.Entry> triggers = GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers;
			button.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.AddRange(triggers);
		}
	}
	
	void Update () {
		// A change to either field pushes both of them to the button.
		if(_text != text || _value != value) {
			_text = text;
			_value = value;
			if(button == null) {
				Init ();
			}
			button.text = text;
			button.value = value;
		}
	}
	
	void Init() {
		cubeItem = GetComponent<CubeItem>();
		UIWindow window = cubeItem.GetWindow();
		button = window.GetComponentInChildren<UIButton>();
	}

	/// <summary>
	/// При нажатии пункт меню.
	/// </summary>
	public void Select() {
		object[] args = {button};
		transform.parent.SendMessage("Select",args, SendMessageOptions.DontRequireReceiver);
		EventDispatcher.SendEvent(EventName.WindowHide);
	}
}
