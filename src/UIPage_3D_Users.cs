/*
 * Opens a page describing the selected user group. Showing it turns on the find-friend button,
 * sets the 3D title to the group name and fills in the description; hiding it reverses the button
 * and title.
 */
using UnityEngine;
using Caltevex;
using Caltevex.Com.Agent;
using UnityEngine.UI;

public class UIPage_3D_Users : MonoBehaviour 
{
	public string title;
	
	public UILabel labelDesc;
	
	UIWindow window;	
	
	void Awake() 
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
		
		labelDesc.gameObject.SetActive(true);
	}		
	
	public void Show(object[] args)
	{
		EventDispatcher.SendEvent(EventName.ChangeFindFriendButtonVisible, new object[]{true});
		
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta   = Vector2.zero;		
		window.IsOpen(true, args);
		
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, new object[]{UserData.selectedGroup.group});
		
		labelDesc.text = UserData.selectedGroup.group_info;		
		
	}
	public void Hide(object[] args)
	{
		EventDispatcher.SendEvent(EventName.ChangeFindFriendButtonVisible, new object[]{false});
		window.IsOpen(false, args);
		EventDispatcher.SendEvent(EventName.Page3DTitleHide, new object[0]);
	}
	void Remove()
	{
		Destroy(gameObject);
	}
	
	void Update()
	{
		// The description is visible when the page opens and the first left click anywhere hides
		// it. Show does not turn it back on.
		if(Input.GetMouseButtonDown(0))
		{
			labelDesc.gameObject.SetActive(false);
		}
	}
}
