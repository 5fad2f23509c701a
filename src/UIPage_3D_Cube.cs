/*
 * Shows a 3D cube page with the title field as its heading, hides the heading when closed and
 * destroys itself once the window's hide ends.
 */
using Caltevex;
using UnityEngine;

public class UIPage_3D_Cube : MonoBehaviour
{
	
	public GameObject fader;
	public string title;
	// Use this for initialization
	void Awake ()
	{
		window = transform.GetComponentInChildren<UIWindow> (); 
		window.callHideEnd = Remove;
	}
	
	public void Show (object[] args)
	{
		GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
		window.IsOpen (true, args);
		EventDispatcher.SendEvent (EventName.Page3DTitleShow, title);
	}
	
	public void Hide (object[] args)
	{
		EventDispatcher.SendEvent (EventName.Page3DTitleHide);
		window.IsOpen (false, args);
	}
	
	UIWindow window;

	void Remove ()
	{
		Destroy (gameObject);
	}

	void Update (){
		// The fader stays visible while the bottom menu is not ready.
		fader.SetActive (!UIPage_3D_BottomMenu.ready);
	}
}
