/*
 * Shows a helper panel that reacts to the cube's CubeItemAim event. When the aimed item has a
 * CubeItemFriendStatistic component, its short root link label and description are sent through
 * PageDescShow. Items without that component are ignored, and a missing short info sends fixed
 * placeholder texts instead. The window destroys the object through its callHideEnd callback, and
 * Hide also clears the 3D page title.
 */
using Caltevex;
using UnityEngine;

public class UIPage_3D_StatisticHelper : MonoBehaviour
{
	private UIWindow window;
	
	//--------------------------------------------------------------
	//
	//--------------------------------------------------------------
	void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;

		// Subscribed in Awake, and the handler does not check whether the window is open.
		EventDispatcher.Add(EventName.CubeItemAim, CubeItemAim);
	}
	//--------------------------------------------------------------
	// Открытие окна
	//--------------------------------------------------------------
	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		
		window.IsOpen(true, args);
	}
	//--------------------------------------------------------------
	// Скрытие окна
	//--------------------------------------------------------------
	public void Hide(object[] args)
	{
		window.IsOpen(false, args);
		
		EventDispatcher.SendEvent(EventName.Page3DTitleHide);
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
	private void CubeItemAim(object[] args)
	{
		CubeItem item = (CubeItem)args[0];
		CubeItemFriendStatistic cisf = item.GetComponent<CubeItemFriendStatistic>();

		// Aimed items without this component produce no description.
		if (cisf == null)
			return;
		
		string root = string.Empty;
		string info = string.Empty;
		
		if (cisf.inner_short_info != null)
		{
			root = cisf.inner_short_info.root_link_label;
			info = cisf.inner_short_info.description;
		}
		else
		{
			// Placeholder texts are sent so the description page still updates when the short info
			// is missing.
			root = "Short link is Null";
			info = "Short info is Null";
		}
		
		EventDispatcher.SendEvent(EventName.PageDescShow, root, info);
	}
}
