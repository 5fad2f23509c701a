/*
 * Shows a privacy policy panel stretched to its anchors and destroys it once its window calls back
 * at the end of hiding. Closing goes through the Window3DHide event with the object's name, and
 * Hide also sends Page3DTitleHide to clear the page title.
 */
using Caltevex;
using UnityEngine;

public class UIPage_3D_PrivacyPolicy : MonoBehaviour
{
	private UIWindow window;

	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	private void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		// Remove becomes the window's callHideEnd callback, so destruction happens there rather
		// than in Hide.
		window.callHideEnd = Remove;
	}

	//--------------------------------------------------------------
	// Открытие окна
	//--------------------------------------------------------------
	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		// A zero sizeDelta makes the rect exactly match its anchors.
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		
		window.IsOpen(true, args);
	}
	//--------------------------------------------------------------
	// Скрытие окна
	//--------------------------------------------------------------
	public void Hide(object[] args)
	{
		EventDispatcher.SendEvent(EventName.Page3DTitleHide);
		window.IsOpen(false, args);
	}
	//--------------------------------------------------------------
	// Удаление объекта
	//--------------------------------------------------------------
	private void Remove()
	{
		//Удаление объекта
		Destroy(gameObject);
	}
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	public void Close()
	{
		EventDispatcher.SendEvent(EventName.Window3DHide, name);
	}
}
