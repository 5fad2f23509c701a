/*
 * Runs a chat page: it opens and closes its window, lays out the input box above the message list,
 * and turns keystrokes into outgoing messages. Awake subscribes handlers to the global
 * EventDispatcher, so incoming messages, history pages, typing states and block requests arrive as
 * events and are passed to the dialog list or to the status widgets. Update handles keys only
 * after Show sets core_inited. Show also starts ChatInit, which after a short delay either locks
 * the input for users who are not friends or restores a saved draft. Messages leave through
 * SendMessage, which is gated by the spell checker, and typing-state strings go out through the
 * same ChatSendMessage event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Caltevex;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class UIPage_Dialog : MonoBehaviour {

	public SpellCheckCore spell_core;
	public GameObject typing_status_icon;
	public RectTransform messages_field;
	public string title;
	public Button smile_button;
	public GameObject input_field_for_check;
	public GameObject no_friend_alert;
	public UIDialogList dialogList;
	public UIInputField labelInput;
	public InputField input_field;
	public Text input_textfield;
	public GameObject blocker;
	public GameObject input_field_container;
	public GameObject messages_container;
	public GameObject dialog_button;
	public SpellCheckingButtonsController spell_checking_controller;
	public float additional_height;
	/// <summary>
	/// Taken from this GameObject in Awake. ResetSize and Show use it to call
	/// CheckChatDialogAvailable.
	/// </summary>
	private InputFieldDialogButtonsController dialog_buttons_controller;

	private string default_chat_jid = "znak11";

	public static int INPUT_FIELD_DEFAULT_HEIGHT = 60;


	/// <summary>
	/// Last field text stored while no Command or Control key was held. OnGUI writes it back into
	/// the field whenever such a modifier is down.
	/// </summary>
	private string buffer_input_text = string.Empty;


	private UIWindow window;
	private string tmpString;
	private bool ischanged;
	private bool allowQuitting;
	/// <summary>
	/// Set by BlockText and cleared only in ResetSize. While it is true and core_inited holds,
	/// Update empties the input every frame and keeps focus on the smile button.
	/// </summary>
	private bool is_chat_blocked;
	/// <summary>
	/// Gates the key handling in Update. Show sets it, and Hide and BlockFriendChat clear it.
	/// </summary>
	public bool core_inited = false;
	private float selector_check_timeout = 10f;
	/// <summary>
	/// Countdown in seconds, reset to 3 on each non-empty edit. When it runs out while a typing
	/// event is outstanding, Update sends "chs:a" for non-system users.
	/// </summary>
	private float typing_event_timeout = 10f;
	private int input_text_char_length;

	private bool paste_event_detected;

	private bool is_typing_event_send;

	/// <summary>
	/// Set when a spell check fails, so the next SendMessage goes through without a passing check.
	/// Every text change clears it again.
	/// </summary>
	private bool can_force_send_message;

	private void Awake () {
		core_inited = false;
		dialog_buttons_controller = GetComponent<InputFieldDialogButtonsController> ();
		window = transform.GetComponentInChildren<UIWindow> ();
		// The hide-end callback destroys the whole page, so each instance lives for a single
		// show/hide cycle.
		window.callHideEnd = Remove;

		EventDispatcher.Add (EventName.ChatUserSet, ChatUserSet);
		EventDispatcher.Add (EventName.ChatAddMessage, ChatAddMessage);
		EventDispatcher.Add (EventName.ShowChatHistory, SetChatHistoryNextPage);
		EventDispatcher.Add (EventName.ChatAddSystemDialog, ChatAddSystemDialog);
		EventDispatcher.Add (EventName.BlockFriendChat, BlockFriendChat);
		EventDispatcher.Add (EventName.ResetChatInputSize, ResetSize);
		EventDispatcher.Add (EventName.ChangeChatStateVisual, ChangeChatStateVisual);
		EventDispatcher.Add (EventName.ChangeSystemChatStateVisual, ChangeSystemStateVisual);
		EventDispatcher.Add (EventName.ChatStateChanged, ChatStateChanged);
	}

	/// <summary>
	/// A positive additional_height replaces the default height of 60 for the input box.
	/// </summary>
	private void ChatStateChanged () {
		if (additional_height > 0) {
			SetHeight (additional_height);
		} else {
			SetHeight (INPUT_FIELD_DEFAULT_HEIGHT);
		}
	}

	private void ChangeSystemStateVisual (object[] args) {
		// Reacts only while the current user's id contains "system".
		if (Chat.currentUser.id.IndexOf ("system") == -1) return;
		typing_status_icon.gameObject.SetActive ((bool)args [0]);
	}

	private void ChangeChatStateVisual (object[] args) {
		if ((ChatState)args [0] == ChatState.TYPING) {
			typing_status_icon.gameObject.SetActive (true);
		} else {
			typing_status_icon.gameObject.SetActive (false);
		}
	}

	public void RedrawChatViewToSpellChecking () {
		// Leaves 60 + 40 = 100 units under the message list, the same value SetHeight uses once
		// the spell-check controller is inited.
		messages_container.GetComponent<RectTransform> ().offsetMin = new Vector2 (messages_container.GetComponent<RectTransform> ().offsetMin.x, INPUT_FIELD_DEFAULT_HEIGHT + 40);
		EventDispatcher.SendEvent (EventName.UpdateChatListPosition);
	}

	/// <summary>
	/// Locks input for any status other than Friend; for friends the call returns at once.
	/// Selecting and clicking the smile button pulls focus away from the text field. Removed users
	/// also lose the smile button, and show_text false hides the typed text.
	/// </summary>
	public void BlockText (bool show_text = false) {
		if(Chat.currentUser.info.status == UserStatus.Friend)
		{
			return;
		}
		is_chat_blocked = true;
		EventSystem.current.SetSelectedGameObject (smile_button.gameObject, null);
		smile_button.OnPointerClick (new PointerEventData (EventSystem.current));

		if (Chat.currentUser.info.status == UserStatus.Remove) {
			smile_button.gameObject.SetActive (false);
		}

		if (!show_text) {
			input_textfield.gameObject.SetActive (false);
		}
		blocker.gameObject.SetActive (true);
		labelInput.textPlaceholder = string.Empty;
		smile_button.Select();
	}

	/// <summary>
	/// Restores the default height, then unlocks input for friends. System chats unlock only when
	/// hiding the block is allowed and the synth queue is finished; every other status stays
	/// locked.
	/// </summary>
	public void ResetSize () {
		SetHeight (INPUT_FIELD_DEFAULT_HEIGHT);
		DebugLog.Write (DebugLogType.ChatDebug, "--", "ResetSize", "--");
			
		if (Chat.currentUser.info.status == UserStatus.Friend || Chat.currentUser.info.status == UserStatus.System) {
			DebugLog.Write (DebugLogType.ChatDebug, "--", " ResetSize Chat.currentUser.info.status " + Chat.currentUser.info.status, "--");
			if (Chat.currentUser.info.status == UserStatus.System) {
				DebugLog.Write (DebugLogType.ChatDebug, "----", " Chat.instance.can_hide_chat_block " + Chat.instance.can_hide_chat_block, "----");
				if (Chat.instance.can_hide_chat_block) {
					DebugLog.Write (DebugLogType.ChatDebug, "Chat.instance.current_chat_message_pos " + Chat.instance.current_chat_message_pos, "  system_chat_synth_queue.Count  " + Chat.instance.system_chat_synth_queue.Count, "----");
					// With a queue of 3, position 2 stays locked while position 3 unlocks; an
					// empty queue always unlocks.
					if (Chat.instance.current_chat_message_pos >= Chat.instance.system_chat_synth_queue.Count || Chat.instance.system_chat_synth_queue.Count == 0) {
						DebugLog.Write (DebugLogType.ChatDebug, "--", " ResetSize User Is System ", "--");
						blocker.gameObject.SetActive (false);
						labelInput.textPlaceholder = "Enter text...";
						input_textfield.gameObject.SetActive (true);
						is_chat_blocked = false;
						dialog_buttons_controller.CheckChatDialogAvailable ();
					}
				}
			} else if (Chat.currentUser.info.status == UserStatus.Friend) {
				DebugLog.Write (DebugLogType.ChatDebug, "--", " ResetSize User Is Friend ", "--");
				blocker.gameObject.SetActive (false);
				labelInput.textPlaceholder = "Enter text...";
				input_textfield.gameObject.SetActive (true);
				is_chat_blocked = false;
				dialog_buttons_controller.CheckChatDialogAvailable ();
			}
		}
	}

	/// <summary>
	/// A height of 60 gives the message list a bottom offset of 82 when spell check is not inited.
	/// Once it is inited, the offset is a fixed 100 whatever the height.
	/// </summary>
	public void SetHeight (float height) {
		input_field_container.GetComponent<RectTransform> ().sizeDelta = new Vector2 (input_field_container.GetComponent<RectTransform> ().sizeDelta.x, height);
		if (!spell_checking_controller.inited) {
			messages_container.GetComponent<RectTransform> ().offsetMin = new Vector2 (messages_container.GetComponent<RectTransform> ().offsetMin.x, height + 22);
		} else {
			messages_container.GetComponent<RectTransform> ().offsetMin = new Vector2 (messages_container.GetComponent<RectTransform> ().offsetMin.x, INPUT_FIELD_DEFAULT_HEIGHT + 40);
		}
		if (MainModel.instance.dialog_model.current_state == ChatVisualState.WITH_FACE) {
			// For a page 1100 high, 1100 - 1100/2.2 = 600, so the list starts 600 below the top
			// and leaves room for the face view.
			messages_container.GetComponent<RectTransform> ().offsetMax = new Vector2 (messages_container.GetComponent<RectTransform> ().offsetMax.x, -(GetComponent<RectTransform> ().rect.height - GetComponent<RectTransform> ().rect.height / 2.2f));
		} else {
			messages_container.GetComponent<RectTransform> ().offsetMax = new Vector2 (messages_container.GetComponent<RectTransform> ().offsetMax.x, -10);
		}
		EventDispatcher.SendEvent (EventName.UpdateChatListPosition);
	}

	
    
    /// <summary>
    /// Zero position and sizeDelta make the page fill its anchors. core_inited is set before the
    /// ChatInit coroutine runs, so key handling is already live during its delay.
    /// </summary>
    public void Show(object[ ] args) {
		dialogList.ResetScroll ();
		Synthesis.chatTimeOut = false;
		GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, title);
		window.IsOpen (true, args);
		Chat.opened = true;
		core_inited = true;
		StartCoroutine (ChatInit ());
		dialog_buttons_controller.CheckChatDialogAvailable ();
		ChatStateChanged ();
	}

	private IEnumerator ChatInit() {
		// Chat initialization runs 0.05 s after Show rather than inside it.
		yield return new WaitForSeconds (0.05f);
		Chat.instance.ChatInit ();
		EventDispatcher.SendEvent (EventName.CheckUserActivity, null);
		if (Chat.currentUser != null && Chat.currentUser.info != null) {
			if (Chat.currentUser.info.status != UserStatus.Friend && Chat.currentUser.info.status != UserStatus.System) {
				BlockFriendChat ();
			} else {
				smile_button.gameObject.SetActive (true);
				no_friend_alert.gameObject.SetActive (false);
			}
		} else {
			smile_button.gameObject.SetActive (true);
			no_friend_alert.gameObject.SetActive (false);
		}
		// Restores the per-friend draft saved by OnTextFieldValueChanged, except in system chats.
		// The caret moves to the end and the resizer recomputes the box height for the restored
		// text.
		if (MainModel.instance.friends [Chat.currentUser.id].user_chat.input_field_message != string.Empty && Chat.currentUser.info.status != UserStatus.System) {
			input_field.text = MainModel.instance.friends [Chat.currentUser.id].user_chat.input_field_message;
			input_field.caretPosition = input_field.text.Length;
			GetComponent<InputFieldResizer> ().OnTextValueChanged ();
		}
		dialogList.ResetScroll ();
	}

	/// <summary>
	/// Stops key handling, shows the no-friend alert and hides the typed text.
	/// </summary>
	private void BlockFriendChat () {
		core_inited = false;
		no_friend_alert.gameObject.SetActive (true);
		BlockText (false);
	}
    
    /// <summary>
    /// Non-system users who pass the activity check get "chs:a" on close. System chats that still
    /// hold text get "chs:c" after the window closes.
    /// </summary>
    public void Hide(object[ ] args) {
		dialogList.Purge ();
		if (Chat.currentUser != null && Chat.currentUser.info.status != UserStatus.System && Chat.instance.CheckCurrentUserActivity()) {
			EventDispatcher.SendEvent (EventName.ChatSendMessage, "chs:a");
		}
		spell_core.Purge();
		core_inited = false;
		Chat.opened = false;
		Chat.chat_inited = false;
		window.IsOpen (false, args);
		EventDispatcher.SendEvent(EventName.Page3DTitleHide);
		EventDispatcher.SendEvent (EventName.SpeechBreak);
		EventDispatcher.SendEvent (EventName.OffUserActivityIcon);
		if (input_field.text != string.Empty && Chat.currentUser != null && Chat.currentUser.info.status == UserStatus.System) {
			is_typing_event_send = false;
			EventDispatcher.SendEvent (EventName.ChatSendMessage, "chs:c");
		}
	}

	private void Remove() {
		Destroy(gameObject);
	}

	private void OnGUI () {
		if (UserData.ownerUser == null) {
			return;
		}
		// Root and developer accounts, and owners whose name contains a fixed marker, skip the
		// modifier handling below.
		if (UserData.GetAccess (LevelAccess.ROOT) || UserData.GetAccess (LevelAccess.DEVELOPER) || UserData.ownerUser.name.Contains ("qa_user"))
			return;
		if (Event.current != null) {
			// While Command or Control is held, every GUI event resets the field to the buffered
			// copy and raises the paste flag, so OnTextFieldValueChanged does not store those
			// edits.
			if (Event.current.command || Event.current.control) {
				paste_event_detected = true;
				input_field.text = buffer_input_text;
			} else {
				paste_event_detected = false;
			}
		} else {
			paste_event_detected = false;
		}
	}

	private void Update() {
		if (Input.GetKeyUp (KeyCode.F4)) {
			// F4 fills the input with a fixed text.
			labelInput.text = "в чём сила разума #0";
		}
		if (is_typing_event_send) {
			if (typing_event_timeout > 0) {
				typing_event_timeout -= Time.deltaTime;
			} else {
				if (Chat.currentUser != null && Chat.currentUser.info.status != UserStatus.System) {
					is_typing_event_send = false;
					EventDispatcher.SendEvent (EventName.ChatSendMessage, "chs:a");
				}
			}
		}
		// For users who are neither friends nor system, focus is pulled back to the smile button
		// in any frame it has moved away.
		if (Chat.currentUser != null && Chat.currentUser.info != null && Chat.currentUser.info.status != UserStatus.Friend && Chat.currentUser.info.status != UserStatus.System && EventSystem.current.currentSelectedGameObject != smile_button.gameObject) {
			EventSystem.current.SetSelectedGameObject (smile_button.gameObject, null);
			smile_button.OnPointerClick (new PointerEventData (EventSystem.current));
		}
		if (core_inited) {
			if (is_chat_blocked) {
				input_field.text = string.Empty;
				EventSystem.current.SetSelectedGameObject (smile_button.gameObject, null);
				smile_button.OnPointerClick (new PointerEventData (EventSystem.current));
				return;
			}

			// A frame whose typed input is exactly "?", "." or "!" sends the current text, just as
			// Enter does. Several characters typed in one frame do not match.
			if (Input.anyKeyDown && Input.inputString.Length > 0) {
				if (Input.inputString == "?" || Input.inputString == "." || Input.inputString == "!") {
					if (labelInput.text != string.Empty) {
						SendMessage ();
					}
				}
			}
			if (Input.GetKeyDown (KeyCode.Return) || Input.GetKeyDown (KeyCode.KeypadEnter)) {
				if (labelInput.text != string.Empty) {
					SendMessage ();
				}
			}

			spell_core.UpdateTextSelection ();
		}
	}

	public void InputFieldSubmit () {
        Debug.LogError("Submit");
		if (labelInput.text != string.Empty) {
			SendMessage ();
		}
    }

	/// <summary>
	/// Runs on every edit. Delete or Backspace that leaves the field empty in a system chat sends
	/// "chs:c". The per-owner typing preference defaults to 1 (on), and "chs:t" is sent once until
	/// the flag is reset.
	/// </summary>
	public void OnTextFieldValueChanged () {
		can_force_send_message = false;
		if (Input.GetKey(KeyCode.Delete) && input_field.text == string.Empty) {
			if (Chat.currentUser != null && Chat.currentUser.info.status == UserStatus.System) {
				is_typing_event_send = false;
				EventDispatcher.SendEvent (EventName.ChatSendMessage, "chs:c");
			}
		}
		if (Input.GetKey (KeyCode.Backspace) && input_field.text == string.Empty) {
			if (Chat.currentUser != null && Chat.currentUser.info.status == UserStatus.System) {
				is_typing_event_send = false;
				EventDispatcher.SendEvent (EventName.ChatSendMessage, "chs:c");
			}
		}
		if (PlayerPrefs.GetInt (UserData.ownerUser.id + MainModel.SetupFlags.TYPING_NOTIFICATION.ToString (), 1) == 1 && input_field.text != string.Empty) {
			if (Chat.currentUser != null && !is_typing_event_send && Chat.instance.CheckCurrentUserActivity()) {
				is_typing_event_send = true;
				EventDispatcher.SendEvent (EventName.ChatSendMessage, "chs:t");
			}
			typing_event_timeout = 3.0f;
		}
		// The buffer and the per-friend draft are updated only when no modifier was held.
		if (!paste_event_detected) {
			buffer_input_text = input_field.text;
			MainModel.instance.friends [Chat.currentUser.id].user_chat.input_field_message = buffer_input_text;
		}
	}

	/// <summary>
	/// If CheckAllowedErrorWords fails, the error words go to the server and the force flag is set,
	/// so a second call without edits sends anyway. A sent message clears and refocuses the field.
	/// System chats then lock through BlockText until ResetSize unlocks them.
	/// </summary>
	public void SendMessage() {
		spell_core.CheckOutAllWords (true);
		if (spell_core.CheckAllowedErrorWords () || can_force_send_message) {
			if (!is_chat_blocked) {
				if (CheckInputFieldOnlySpaces ()) {
					tmpString = labelInput.text;
					if (tmpString == string.Empty) return;
					EventDispatcher.SendEvent (EventName.ChatSendMessage, tmpString);
					labelInput.text = string.Empty;
					labelInput.ActivateInputField ();
					EventDispatcher.SendEvent (EventName.SpeechBreak);
					EventDispatcher.SendEvent (EventName.SoundPlay, "OutMessage");
					if (Chat.currentUser.id.IndexOf ("system") > -1) {
						is_typing_event_send = false;

						BlockText (false);
					}
					spell_core.Purge ();
					GetComponent<InputFieldResizer> ().Reset ();
				}
			}
		} else {
			can_force_send_message = true;
			spell_core.SendErrorWordsToServer ();
		}
	}

	/// <summary>
	/// Returns true at the first character other than a plain space. Tabs and newlines count as
	/// content, and empty text returns false.
	/// </summary>
	private bool CheckInputFieldOnlySpaces () {
		for (int i = 0; i < labelInput.text.Length; i++) {
			if (labelInput.text [i] != ' ') {
				return true;
			}
		}
		return false;
	}

	private void ChatUserSet(object[ ] args) {
		DC_User user = (DC_User)args[0];
		default_chat_jid = user.id;
	}
    
    private void ChatAddMessage(object[ ] args) {
		DC_ChatItem chat_item = (DC_ChatItem)args[0];
        dialogList.AddItem(chat_item);
    }

	private void ChatAddSystemDialog (object[] args) {
		DC_SystemMessage message = (DC_SystemMessage)args [0];
		dialogList.AddSystemDialogItem(message);
	}

    /// <summary>
    /// History pages go to the dialog list, and ischanged is marked.
    /// </summary>
    private void SetChatHistoryNextPage(object[ ] args) {
		ischanged = true;
		dialogList.AddHistoryNode((DC_ChatHistory)args[0]);
	}
	
	/// <summary>
	/// Answer and Parsing both hide the face, windows and cube interface, then show the cube page
	/// and their own page, each with the argument 0.5.
	/// </summary>
	public void Answer () {
		EventDispatcher.SendEvent (EventName.FaceHide);
		EventDispatcher.SendEvent (EventName.CubeShow);

		EventDispatcher.SendEvent (EventName.WindowHide);
		EventDispatcher.SendEvent (EventName.Window3DHide);
		EventDispatcher.SendEvent (EventName.CubeInterfaceHide);

		EventDispatcher.SendEvent (EventName.Window3DShow, "Page_3D_Cube", 0.5f);
		EventDispatcher.SendEvent (EventName.WindowShow, "Page_Answer", 0.5f);
	}

	public void Parsing () {
		EventDispatcher.SendEvent (EventName.FaceHide);
		EventDispatcher.SendEvent (EventName.CubeShow);

		EventDispatcher.SendEvent (EventName.WindowHide);
		EventDispatcher.SendEvent (EventName.Window3DHide);
		EventDispatcher.SendEvent (EventName.CubeInterfaceHide);

		EventDispatcher.SendEvent (EventName.Window3DShow, "Page_3D_Cube", 0.5f);
		EventDispatcher.SendEvent (EventName.WindowShow, "Page_Parsing", 0.5f);
	}

	/// <summary>
	/// Sets the WITH_FACE state, which SetHeight reads to place the top of the message list.
	/// </summary>
	private void ButtonBackSelect () {
		EventDispatcher.SendEvent (EventName.FaceShow);
		MainModel.instance.dialog_model.current_state = ChatVisualState.WITH_FACE;
	}
}
