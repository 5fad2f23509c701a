/*
 * Runs a popup text editor. EditTextWindowShow opens the window with args[2] as its text and
 * stores args[3] as the callback. Save passes the text, with each newline replaced by '|', to that
 * callback, then hides the window like Close. When hiding ends, the window's callback destroys
 * this object.
 */
using UnityEngine;
using Caltevex;
using System;

public class UIEditText : MonoBehaviour 
{
	public UI_Component label;

	UIWindow window;

	System.Action<string> callBack;


	void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;

		EventDispatcher.Add(EventName.EditTextWindowShow,Show);
		EventDispatcher.Add(EventName.EditTextWindowHide,Hide);
	}

	void Show(object[] args)
	{
		window.IsOpen(true, args);

		string text = (string)args[2];
		label.SetInputText(text);

		callBack = (Action<string>)args[3];
	}
	void Hide(object[] args)
	{
		window.IsOpen(false, args);
	}
	void Remove()
	{
		Destroy(gameObject);
	}

	public void Close()
	{
		EventDispatcher.SendEvent(EventName.EditTextWindowHide);
		EventDispatcher.SendEvent(EventName.SoundPlay, "Click");
	}
	public void Save()
	{
		string text = label.value.Replace("\n","|");

		callBack(text);

		EventDispatcher.SendEvent(EventName.EditTextWindowHide);
		EventDispatcher.SendEvent(EventName.SoundPlay, "Click");
	}
}
