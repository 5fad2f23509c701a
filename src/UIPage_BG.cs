/*
 * Holds the background page and its back button, which runs a stack of callbacks. ButtonBackShow
 * pushes a callback and shows the button. Each press pops and runs the most recent callback, and
 * the button hides once the stack is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Caltevex;
using Caltevex.Com.Agent;
public class UIPage_BG : MonoBehaviour 
{
	UIWindow window;
	
	public GameObject buttonBack; 
	
	/// <summary>
	/// The list is static, so it is shared across instances and recreated whenever an instance
	/// wakes.
	/// </summary>
	public static List<System.Action> callBacks;	
	
	void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
		
		callBacks = new List<System.Action>();
		
		buttonBack.SetActive(false);
		
		EventDispatcher.Add(EventName.ButtonBackShow, ButtonBackShow);
		EventDispatcher.Add(EventName.ButtonBackHide, ButtonBackHide);
		EventDispatcher.Add(EventName.ButtonBackSelect, ButtonBack);
	}
	
	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta   = Vector2.zero;		
		window.IsOpen(true, args);
	}
	public void Hide(object[] args)
	{
		// The page closes only when the first argument matches the name of this page's parent
		// object.
		if(args == null || args.Length == 0 || transform.parent.name != (string)args[0]) return;
		window.IsOpen(false, args);
	}	
	void Remove()
	{
		Destroy(gameObject);
	}		

	void ButtonBackShow(object[] args)
	{		
		if(args.Length > 0 && args[0] != null)
		{
			callBacks.Add((System.Action)args[0]);
		}
		buttonBack.SetActive(true);	
	}
	
	void ButtonBackHide()
	{
		callBacks.Clear();
		buttonBack.SetActive(false);
	}
	
	public void ButtonBack()
	{		
		MainController.current_action = null;
		
		// For example, after pushing A and then B, the first press runs B and keeps the button
		// visible, and the second press runs A and hides it. Pressing with an empty stack just
		// hides the button.
		if(callBacks.Count > 0)
		{
			System.Action callBack = callBacks[callBacks.Count - 1];
			callBacks.RemoveAt( callBacks.Count - 1 );
			
			if(callBack != null) callBack();
		}
		
		if(callBacks.Count == 0)
		{
			ButtonBackHide();			
		}
	}
}
