/*
 * Lets the user enter roots and requests their data: typed text is filtered down to an allowed
 * letter set, wrapped as JSON and sent through the Request event. The three Serializable classes
 * mirror the response shape, which is a list of items, each with a root, an id, info texts and
 * lists of attribute strings. The page reacts to global events but acts only on its own input
 * field. Show switches the splitter, the bottom menu and the setup window into the Jarvis layout.
 */
using Caltevex;
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Generic;

[Serializable]
public class DC_GetRootByName
{
	public List<DC_GetRootByNameItem> response;
}

[Serializable]
public class DC_GetRootByNameItem
{
	public string root;
	public int id;
	public string info;
	public DC_GetRootByNameAttr attr;
	public string info_compute;
}

[Serializable]
public class DC_GetRootByNameAttr
{
	public List<string> kinetics;
	public List<string> mechanics;
	public List<string> phycology;
	public List<string> sound;
	public List<string> mechanics2;
	public List<string> body;
	public List<string> instinct;
	public List<string> main_stat;
	public List<string> main_stat_info;
	public List<string> emotion;
}



public class UIPage_3D_Jarvis : MonoBehaviour
{
	public string title;
	public UIInputField inputRoot;
	public UILabel labelInfo;
	
	private UIWindow window = null;



	void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;

		EventDispatcher.Add(EventName.InputFieldChanged, InputFieldChanged);
		EventDispatcher.Add(EventName.JarvisInputRoots, JarvisInputRoots);
		EventDispatcher.Add(EventName.JarvisSetRoots, JarvisSetRoots);
	}

	public void Show(object[] args)
	{
		EventDispatcher.SendEvent(EventName.ChangeFindFriendButtonVisible, true);

		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		window.IsOpen(true, args);

		EventDispatcher.SendEvent(EventName.Page3DTitleShow, title);

		EventDispatcher.SendEvent(EventName.ChangeFindFriendButtonVisible, false);

		EventDispatcher.SendEvent(EventName.SplitterSetIndex, 1);
		EventDispatcher.SendEvent(EventName.SplitterOn);

		EventDispatcher.SendEvent(EventName.BottomMenu, "Jarvis");

		EventDispatcher.SendEvent(EventName.JarvisShow);

		EventDispatcher.SendEvent(EventName.WindowShow, "Page_JarvisSetup", 0.5f);
	}

	public void Hide(object[] args)
	{
		EventDispatcher.SendEvent(EventName.JarvisHide);

		EventDispatcher.SendEvent(EventName.ChangeFindFriendButtonVisible, false);

		window.IsOpen(false, args);
		EventDispatcher.SendEvent(EventName.Page3DTitleHide);


		EventDispatcher.SendEvent(EventName.JarvisShowLinesClear);
	}


	private void Remove()
	{
		Destroy(gameObject);
	}

	private void InputFieldChanged(object[] args)
	{
		UIInputField inputField = (UIInputField)args[0];

		// InputFieldChanged is raised for every input field, so changes to other fields are
		// ignored.
		if (inputRoot != inputField)
			return;

		EnterRoot(inputField);
	}
	
	private void JarvisInputRoots(object[] args)
	{
		// args[0] is a bool that shows or hides the input; the text is cleared in both cases.
		inputRoot.gameObject.SetActive((bool)args[0]);
		inputRoot.text = string.Empty;
	}

	private void JarvisSetRoots(object[] args)
	{
		// Only the first string of the list is requested, so the list must hold at least one item.
		GetRoots(((List<string>)args[0])[0]);
	}

	public void EnterRoot(UIInputField inputField)
	{
		string input = inputField.text;

		// Each run of allowed letters is one match, and joining the matches drops everything else.
		// For example, spaces, digits and Latin letters disappear.
		MatchCollection matches = Regex.Matches(input, "[абгдеузхтйКлмнсНпцкршТ]+");
		
		input = string.Empty;
		
		foreach (Match match in matches)
		{
			input += match.Value;
		}

		// Writing the text back makes the field show the filtered result; if nothing is left, no
		// request is sent.
		inputField.text = input;

		if (input == string.Empty)
			return;
		
		GetRoots(input);
	}

	public void GetRoots(string root)
	{
		// The request body is a JSON object with a single root_list key that holds the root
		// string.
		string param = "{\"root_list\":\"" + root + "\"}";

		EventDispatcher.SendEvent(EventName.Request, Agent.CUBE, Method.GET_ROOTS_3D, param);
	}

}
