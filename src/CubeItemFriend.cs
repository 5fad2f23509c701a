/*
 * Drives the button of one friend item on the cube. SetData formats the name, the compatibility
 * percent and the distance. Update pushes them to the button when the name changes. Select makes a
 * first tap aim the item and a second tap open it, across all friend items.
 */
using UnityEngine;
using System.Collections.Generic;
using UI = UnityEngine.UI;
using Caltevex;

public class CubeItemFriend : MonoBehaviour {
	/// <summary>
	/// Shared by every friend item, so aiming at another item replaces the one currently aimed at.
	/// </summary>
	static CubeItem curCubeItem;
	public string text;
	string _text;
	UIButton button;
	DC_UserData data;
	public string textSex;
	public string textDist;

	void Awake () {
		if (Application.isPlaying) {
			Init ();
			// Copies this object's event trigger entries onto the button, so pointer events on the
			// button reach the same handlers.
			List<UnityEngine.EventSystems.EventTrigger.Entry> triggers = GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers;
			button.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.AddRange(triggers);
		}
	}
	
	void Update () {
		// Only a change of name triggers the refresh, and the percent and distance are pushed
		// along with it.
		if(_text != text) {
			_text = text;
			if(button == null) {
				Init ();
			}
			button.text = text;
			button.SetText(textSex, false, 1);
			button.SetText(textDist, false, 2);
		}
	}

	void Init() {
		CubeItem cubeItem = GetComponent<CubeItem>();
		UIWindow window = cubeItem.GetWindow();
		button = window.GetComponentInChildren<UIButton>();
	}

	public void SetData(DC_UserData friendData) {
		data = friendData;
		text = data.username;

		if (friendData.percent == 0) {
			textSex = string.Empty;
		} else {
			// Example: percent 0.4567 gives "45.7%", while percent 0 leaves the label empty.
			textSex = (friendData.percent * 100d).ToString ("0.0") + "%";
		}

		// Truncates to one decimal, so 12.37 becomes 12.3 before the unit is appended.
		textDist = ((int)(friendData.distance * 10d)/10f) + "км";
		// Label visibility follows the current find-friends filters.
		button.skin.labels[1].transform.parent.gameObject.SetActive (UIPage_FindFriends.gSexSovmest);
		button.skin.labels[2].transform.parent.gameObject.SetActive (UIPage_FindFriends.gDist);
		UserData.LoadAvatar (data.username, button);
	}
	
	public DC_UserData GetData() {
		return data;
	}

	/// <summary>
	/// При нажатии пункт меню.
	/// </summary>
	public void Select() {
		// A first tap aims this item; a second tap on the same item sends its data to the parent's
		// Select.
		if (curCubeItem != GetComponent<CubeItem>()) {
			curCubeItem = GetComponent<CubeItem>();
			EventDispatcher.SendEvent(EventName.CubeItemAim, curCubeItem);
		} else {
			object[] args = {data};
			transform.parent.SendMessage("Select",args, SendMessageOptions.DontRequireReceiver);
		}
	}
}
