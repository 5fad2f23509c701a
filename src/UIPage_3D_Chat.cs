/*
 * Shows a chat page for the current chat user. Show sets the title, turns the splitter on at index
 * 1 and opens the dialog page, while ChatAddMessage puts the latest system message in labelText
 * and SendMessage broadcasts typed text.
 */
using Caltevex;
using UnityEngine;

public class UIPage_3D_Chat : MonoBehaviour
{
	public UILabel
		labelText;

	public UIInputField labelInput;
	UIWindow window;

	// Use this for initialization
	void Awake ()
	{
		window = transform.GetComponentInChildren<UIWindow> (); 
		window.callHideEnd = Remove;
		
		EventDispatcher.Add (EventName.ChatAddMessage, ChatAddMessage);
	}

	public void Show (object[] args)
	{
		GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
		window.IsOpen (true, args);

		EventDispatcher.SendEvent (EventName.Page3DTitleShow, Chat.currentUser.name);
		EventDispatcher.SendEvent (EventName.SplitterSetIndex, 1);
		EventDispatcher.SendEvent (EventName.SplitterOn);
		EventDispatcher.SendEvent (EventName.WindowShow, "Page_Dialog", 0.5f);
		labelText.text=string.Empty;
	}

	public void GotoUserGroup(){
		RomanStaticInfo.ErrorLog("Current user " + Chat.currentUser.id + " group id " + Chat.currentUser.group.id);
		MainController.GoToFriendGroup (Chat.currentUser.group.id);
	}

	public void Hide (object[] args)
	{
		window.IsOpen (false, args);
	}

	void Remove ()
	{
		Destroy (gameObject);
	}

	void ChatAddMessage (object[] args)
	{
		DC_ChatItem chat_item = (DC_ChatItem)args [0];
		// Only system messages are shown, and those whose info is "system" are skipped.
		if (!chat_item.system || chat_item.info == "system")
			return;
		
		labelText.text = chat_item.text;
	}

	public void SendMessage ()
	{
		if (labelInput.text == string.Empty)
			return;
		EventDispatcher.SendEvent (EventName.ChatSendMessage, labelInput.text);
		labelInput.text = string.Empty;
	}
}
