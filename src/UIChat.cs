/*
 * Runs the chat window for Chat.currentUser, opened and closed through ChatWindowShow and
 * ChatWindowHide. Show loads that user's history from PlayerPrefs and replays it into the dialog
 * list. Incoming messages are added to both the list and the history. Hide writes the history
 * back. The static open flag tells other code whether the window is up. Each frame Update mirrors
 * the speech recorder's status in the indicator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Caltevex;

public class UIChat : MonoBehaviour {
	public static bool open = false;

	public UI_Component labelTitle;
	public UI_Component labelInput;
	public UIDialogList dialogList;

	public Image indicator;
	public Text labelIndicator;

	public Image iconStatus;
	public Text labelStatus;


	UIWindow window;
	string lastSend;

	DC_ChatHistory history;
	//=========================================================
	void Awake() {
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
		EventDispatcher.Add(EventName.ChatWindowShow, Show);
		EventDispatcher.Add(EventName.ChatWindowHide, Hide);
		EventDispatcher.Add(EventName.ChatInputMessage, ChatInputMessage);
		EventDispatcher.Add(EventName.ChatAddMessage, ChatAddMessage);
		EventDispatcher.Add(EventName.ChatAddSystemDialog, ChatAddSystemDialog);
		EventDispatcher.Add(EventName.ChatStatusChanged, ChatStatusChanged);
	}
	//==================================================================
	void Show(object[] args) {
		// Show broadcasts the current user so its own ChatStatusChanged handler fills the status
		// label and icon.
		open = true;
		window.IsOpen(true, args);
		labelTitle.text = Chat.currentUser.name;
		EventDispatcher.SendEvent(EventName.ChatStatusChanged, Chat.currentUser);

	
		history = new DC_ChatHistory();
		// History is stored per user under "chatHistory_" plus the user name; a missing key yields
		// the empty string, which starts an empty list.
		string json = PlayerPrefs.GetString("chatHistory_" + Chat.currentUser.name, string.Empty);
		if(json == string.Empty) {
			history.items = new List<DC_ChatItem>();
		} else {
			history = DataClass.ToObject<DC_ChatHistory>(json);
		}

		foreach(DC_ChatItem item in history.items) {
			dialogList.AddItem(item);
		}
	}
	//==================================================================
	void Hide(object[] args) {
		open = false;
		window.IsOpen(false, args);
		// Saved when hiding, so messages added since Show are kept only if the window is hidden
		// through this handler.
		string json = DataClass.ToJson<DC_ChatHistory>(history);
		PlayerPrefs.SetString("chatHistory_" + Chat.currentUser.name, json);
		PlayerPrefs.Save();
	}
	//==================================================================
	void Remove() {
		Destroy(gameObject);
	}
	//=========================================================
	void ChatInputMessage(object[] args) {
		string message = (string)args[0];
		// The text goes through the input field so SendMessage applies the same empty check and
		// clears the field.
		labelInput.SetInputText(message);
		SendMessage();
	}
	//=========================================================
	public void MainMenu() {
		EventDispatcher.SendEvent(EventName.ChatWindowHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceShow, "Cube MainMenu", 0.5f);
		EventDispatcher.SendEvent(EventName.SoundPlay, "Click");
	}
	//=========================================================
	public void Setup() {
		EventDispatcher.SendEvent(EventName.WindowShow, "Chat Setup");
		EventDispatcher.SendEvent(EventName.SoundPlay, "Click");
	}
	//=========================================================
	public void SendMessage() {
		// Empty input sends nothing; otherwise the text is broadcast as ChatSendMessage and the
		// field is cleared.
		if(labelInput.value == string.Empty) return;
		EventDispatcher.SendEvent(EventName.ChatSendMessage, labelInput.value);
		labelInput.SetInputText(string.Empty);
	}
	//=========================================================
	void ChatAddMessage(object[] args) {
		DC_ChatItem item = (DC_ChatItem)args[0];
		dialogList.AddItem(item);
		EventDispatcher.SendEvent(EventName.ChatAddMessageToHistory, item);
		// history is created only in Show, so this handler needs Show to have run first.
		history.items.Add(item);
	}
	//=========================================================
	void ChatAddSystemDialog(object[] args) {
		DC_SystemMessage item = (DC_SystemMessage)args[0];
		dialogList.AddSystemDialogItem(item);
	}
	//=========================================================
	void ChatStatusChanged(object[] args) {
		DC_UserRoster user = (DC_UserRoster)args[0];
		// Status events for other users are ignored. IDs 2 and 3 share yellow, and any ID outside
		// 0–4 shows gray.
		if(Chat.currentUser.name == user.name) {
			labelStatus.text = user.statusText;
			switch(user.statusID) {
				case 0 : iconStatus.color = Color.gray; break;
				case 1 : iconStatus.color = Color.green; break;
				case 2 : iconStatus.color = Color.yellow; break;
				case 3 : iconStatus.color = Color.yellow; break;
				case 4 : iconStatus.color = Color.red; break;
				default: iconStatus.color = Color.gray; break;
			}
		}
	}
	//=========================================================
	void Update() {
		switch(SpeechSave.status) {
			case(SpeechSaveStatus.Off): indicator.color = Color.gray; labelIndicator.text = "OFF"; break;
			case(SpeechSaveStatus.Ready): indicator.color = Color.green; labelIndicator.text = "Ready"; break;
			case(SpeechSaveStatus.Recording): indicator.color = Color.yellow; labelIndicator.text = "Recording"; break;
			case(SpeechSaveStatus.Working): indicator.color = Color.red; labelIndicator.text = "Working"; break;
			case(SpeechSaveStatus.Wait): indicator.color = Color.blue; labelIndicator.text = "Wait"; break;
			default: indicator.color = Color.gray; labelIndicator.text = string.Empty; break;
		}

		// F5 and F6 add sample system and user lines to the list only; they are not added to the
		// history or saved.
		if(Input.GetKeyUp(KeyCode.F5)) {
			DC_ChatItem chat_item = new DC_ChatItem();
			chat_item.system = true;
			chat_item.info = "System 1";
			chat_item.datetime = Lib.GetDateTime();
			chat_item.text = "System System System System System System System System System System System System F5";
			dialogList.AddItem(chat_item);
		}

		if(Input.GetKeyUp(KeyCode.F6)) {
			DC_ChatItem chat_item = new DC_ChatItem();
			chat_item.system = false;
			chat_item.info = "User 1";
			chat_item.datetime = Lib.GetDateTime();
			chat_item.text = "User User User User User User User User User User User User F6";
			dialogList.AddItem(chat_item);
		}
	}
}
