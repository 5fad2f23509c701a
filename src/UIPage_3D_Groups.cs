/*
 * Shows the groups page together with the find-friend button and hides both when the page closes.
 * Three select handlers set the bottom menu's two static flags, p12 and p7, and then raise
 * StupidSwitchsChanged so that listeners read them again.
 */
using Caltevex;
using UnityEngine;

public class UIPage_3D_Groups : MonoBehaviour
{

	public string title;
	public GameObject buttons;
	
	private UIWindow window = null;



	void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
	}
	

	public void Show(object[] args)
	{
		EventDispatcher.SendEvent(EventName.ChangeFindFriendButtonVisible, true);

		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		window.IsOpen(true, args);

		EventDispatcher.SendEvent(EventName.Page3DTitleShow, title);
	}

	public void Hide(object[] args)
	{
		EventDispatcher.SendEvent(EventName.ChangeFindFriendButtonVisible, false);

		window.IsOpen(false, args);
		EventDispatcher.SendEvent(EventName.Page3DTitleHide);
	}

	private void Remove()
	{

		Destroy(gameObject);
	}

	/// <summary>
	/// Turns both flags on; Select12 and Select7 each turn one flag on and the other off.
	/// </summary>
	public void Select22()
	{
		UIPage_3D_BottomMenu.p12 = true;
		UIPage_3D_BottomMenu.p7 = true;
		EventDispatcher.SendEvent(EventName.StupidSwitchsChanged);
	}

	public void Select12()
	{
		UIPage_3D_BottomMenu.p12 = true;
		UIPage_3D_BottomMenu.p7 = false;
		EventDispatcher.SendEvent(EventName.StupidSwitchsChanged);
	}

	public void Select7()
	{
		UIPage_3D_BottomMenu.p12 = false;
		UIPage_3D_BottomMenu.p7 = true;
		EventDispatcher.SendEvent(EventName.StupidSwitchsChanged);
	}

}
