/*
 * Runs a scrolling chat list. Template items for system messages, user messages and date
 * separators are cloned under rootItems and recorded in childs, and LateUpdate stacks those
 * children top to bottom every frame. System messages also join Chat's shared synthesis queue, and
 * OnSpeechEnd, run on the speech-end event, moves through that queue one item at a time.
 * AddHistoryNode only stores a history page; the next LateUpdate builds its items and places them
 * ahead of the existing ones. scrollDown, topPos and the scrollbar value decide whether the view
 * snaps to the newest end after layout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Caltevex;

[Serializable]
public class UIDialogList : MonoBehaviour {
	
	public static int synth_message_pos = 0;
	
	/// <summary>
	/// Templates that are cloned for each new entry; every clone is parented under rootItems.
	/// </summary>
	public UIDialogListItem systemItem;
	public UIDialogListItem userItem;
	public UIDialogListItem date_separator;
	public Transform rootItems;
	public Scrollbar scrollbar;
	/// <summary>
	/// Total stacked height, rebuilt from zero every LateUpdate: each active child adds its rect
	/// height plus 6 pixels.
	/// </summary>
	[HideInInspector]
	public int listHeight;
	/// <summary>
	/// When true and the scrollbar is below 0.1, LateUpdate snaps the list to topPos. A mouse press
	/// or wheel movement clears it.
	/// </summary>
	[HideInInspector]
	public bool scrollDown;

	RectTransform rt;

	/// <summary>
	/// Content height minus viewport height, which is the anchored y that brings the end of the
	/// list into view. It is negative when the content fits.
	/// </summary>
	[HideInInspector]
	public float topPos;
	UIDialogListItem lastItem = null;
	/// <summary>
	/// Static, so it is shared by every list; SelectLastUserMessage highlights a word in it.
	/// </summary>
	static UIDialogListItem lastPlayerItem = null;

	private bool isMousePressed = false;
	bool isChildCountChanged = false;
	/// <summary>
	/// Set by AddHistoryNode and consumed by the next LateUpdate, so history items are built inside
	/// the frame loop.
	/// </summary>
	private bool isHistoryCome = false;
	private bool isNewMessage = false;
	/// <summary>
	/// Becomes true 0.2 s after items are added. While it is false, LateUpdate can hold the scroll
	/// on the earlier items, and OnScrollChanged requests no page.
	/// </summary>
	private bool isChatReady = false;
	private float current_container_position = 0;
	private float current_container_height = 0;
	private float check_last_element_height = 0;
	DC_ChatHistory current_process_history;
	/// <summary>
	/// Item transforms in display order. LateUpdate lays out only these and skips inactive ones, so
	/// items hidden for synthesis take no space.
	/// </summary>
	List<Transform> childs;

	/// <summary>
	/// ChatMessageSpeechEnd gets two handlers, so the end of speech both requests a snap to the
	/// bottom and advances the synthesis queue.
	/// </summary>
	private void Awake()
	{
		rt = GetComponent<RectTransform>();
		Chat.is_chat_open = true;
		EventDispatcher.Add(EventName.ChatSelectWordInUserMessage, SelectLastUserMessage);
		EventDispatcher.Add(EventName.ChatMessageAddChar, ChatMessageAddChar);
		EventDispatcher.Add(EventName.ScreenResized, ScreenResized);
		EventDispatcher.Add(EventName.UpdateChatListPosition,ResetScroll);
		EventDispatcher.Add(EventName.SpeechBreak,ScrollToDown);
        EventDispatcher.Add(EventName.ChatMessageSpeechEnd,ScrollToDown);
		EventDispatcher.Add(EventName.ChatMessageSpeechEnd,OnSpeechEnd);
		scrollbar.value = 0;
	}

	bool started = false;
	/// <summary>
	/// For one second after the call, started makes LateUpdate reset the scrollbar and scrollDown
	/// every frame, which overrides any user scrolling.
	/// </summary>
	public void ResetScroll()
	{
		scrollbar.value = 0;
		scrollDown = true;
		started = true;
		StartCoroutine(ResetStarted());
	}
	IEnumerator ResetStarted()
	{
		yield return new WaitForSeconds(1);
		started = false;
	}
	private bool on_speech_end_process;
	/// <summary>
	/// Voices the queued item at current_chat_message_pos if there is one; each GoToSynth raises
	/// that position by one. Past the queue end, Chat runs the dialog for the position instead.
	/// Once the position reaches a positive max_messages_in_pack, the queue and position reset for
	/// the next pack: with a pack of 3 and position 3, the queue is cleared and the position
	/// becomes 0.
	/// </summary>
	private void OnSpeechEnd()
	{
		DebugLog.Write(DebugLogType.ChatDebug, "OnSpechEnd ", "  Chat.currentUser.info.status " + Chat.currentUser.info.status, Chat.instance.system_chat_synth_queue.Count);
		if( Chat.instance.current_chat_message_pos < Chat.instance.system_chat_synth_queue.Count)
		{
			Chat.instance.system_chat_synth_queue[Chat.instance.current_chat_message_pos].GoToSynth();
		}
		else
		{
			Chat.instance.CheckAndExecDialog(Chat.instance.current_chat_message_pos);
		}
		if(Chat.instance.max_messages_in_pack > 0 && Chat.instance.current_chat_message_pos >= Chat.instance.max_messages_in_pack)
		{
			Chat.instance.system_chat_synth_queue = new List<UIDialogListItem>();
			Chat.instance.current_chat_message_pos = 0;
		}
		StartCoroutine(OnSpeechProcessComplete());
	}
	IEnumerator OnSpeechProcessComplete()
	{
		yield return new WaitForSeconds(0.3f);
		on_speech_end_process = false;
	}

	void PlayNextMessage()
	{

	}
    /// <summary>
    /// Returns a new list holding only the element at index 1; a list with fewer than two items
    /// gives an empty list.
    /// </summary>
    private List<UIDialogListItem> ShiftSynthList(List<UIDialogListItem> list)
    {
        List<UIDialogListItem> new_list = new List<UIDialogListItem>();
        int ind = 0;
        foreach (UIDialogListItem item in list)
        {
            if (ind == 1)
            {
                new_list.Add(item);
            }
            ind++;
        }
        return new_list;
    }


	private int max_messages_in_pack;

	private void ScrollToDown()
	{
		scrollDown = true;
	}
	private void UpdatePosition()
	{
		if (scrollbar.value < 0.1f) scrollbar.value = 0f;
	}
	/// <summary>
	/// Asks for the next history page only when the mouse is up, the scrollbar is at 1 (the end
	/// away from 0, where new messages are followed), the list is ready and it has children.
	/// </summary>
	public void OnScrollChanged()
	{
		if (!isMousePressed && scrollbar.value == 1f && isChatReady && childs != null && childs.Count > 0)
		{
			Messenger.Broadcast("get_chat_history_next_page");
		}
	}
	private int current_history_messages_count = 0;
	/// <summary>
	/// A second call before the next frame replaces the pending page.
	/// </summary>
	public void AddHistoryNode(DC_ChatHistory history)
	{
		current_process_history = history;
		isHistoryCome = true;
	}
	/// <summary>
	/// Every system dialog item is queued. chat_queue_pos takes the queue length before the add, so
	/// it becomes 2 when two items are already waiting.
	/// </summary>
	public void AddSystemDialogItem(DC_SystemMessage data)
	{
		GameObject go = null;
		if (childs == null) childs = new List<Transform>();

		go = Lib.AddObject(systemItem.gameObject, rootItems);
		go.SetActive(true);
		go.transform.SetParent(rootItems);
		UIDialogListItem item = go.GetComponent<UIDialogListItem>();

		RectTransform rt = item.GetComponent<RectTransform>();
		rt.offsetMin = new Vector2(2, rt.offsetMin.y);
		rt.offsetMax = new Vector2(0, rt.offsetMax.y);
		lastItem = item;
		childs.Add(item.transform);
		item.SetSystemDialog(data);
		item.chat_queue_pos = Chat.instance.system_chat_synth_queue.Count;
		Chat.instance.system_chat_synth_queue.Add(item);
		
		DebugLog.Write(DebugLogType.ChatDebug, "Add Message To Synth Queue", Chat.instance.system_chat_synth_queue.Count, data.text);
		if( Input.GetMouseButton(0) )
		{
			scrollDown = false;
		}
		else
		{
			// Follows new content only when the view is within 120 pixels of the end: with topPos
			// 800 and anchored y 700, the gap is 100, so scrollDown becomes true.
			scrollDown = (topPos - this.rt.anchoredPosition.y) < 120;
		}
		
		isNewMessage = true;
		isChildCountChanged = true;

		StartCoroutine(SetReadyChat());
	}
	/// <summary>
	/// Picks a template by message kind. A system message is dropped when the previous system
	/// item's label is still empty. Non-empty system messages are queued for synthesis only when
	/// chatting with the system user and synthesMode is not "1".
	/// </summary>
	public void AddItem(DC_ChatItem data)
	{
		GameObject go = null;
		UIDialogListItem item;
		if (childs == null) childs = new List<Transform>();


		if (data.system)
		{
			if (lastItem != null && lastItem.labelText.text == "")
				return;
			
			go = Lib.AddObject(systemItem.gameObject, rootItems);
		
			go.SetActive(true);
			go.transform.SetParent(rootItems);
			item = go.GetComponent<UIDialogListItem>();
			
			RectTransform rt = item.GetComponent<RectTransform>();

			rt.offsetMin = new Vector2(2, rt.offsetMin.y);
			rt.offsetMax = new Vector2(0, rt.offsetMax.y);
			
			if (data.text != "" || data.label != "")
			{
				if (Chat.currentUser.info.status == UserStatus.System && Chat.synthesMode != "1")
				{
					item.chat_queue_pos = Chat.instance.system_chat_synth_queue.Count;
					Chat.instance.system_chat_synth_queue.Add(item);
				}
			}

			lastItem = item;
		}
		else if (!data.is_date_separator)
		{
			go = Lib.AddObject(userItem.gameObject, rootItems);
		
			go.SetActive(true);
			go.transform.SetParent(rootItems);
			item = go.GetComponent<UIDialogListItem>();
			lastPlayerItem = item;
			RectTransform rt = item.GetComponent<RectTransform>();
			rt.offsetMin = new Vector2(2, rt.offsetMin.y);
			rt.offsetMax = new Vector2(0, rt.offsetMax.y);
		}
		else
		{
			item = Lib.AddObject(date_separator, rootItems);
			RectTransform rt = item.GetComponent<RectTransform>();
			rt.offsetMin = new Vector2(2, rt.offsetMin.y);
			rt.offsetMax = new Vector2(0, rt.offsetMax.y);
		}

		childs.Add(item.transform);
		item.SetData(data);

		if (Input.GetMouseButton(0))
		{
			scrollDown = false;
		}
		else
		{
			// rt here is the list's own RectTransform field; the rt locals above exist only inside
			// their branches.
			scrollDown = (topPos - rt.anchoredPosition.y) < 120;
		}

		isNewMessage = true;
		isChildCountChanged = true;
		
		StartCoroutine(SetReadyChat());
	}

	private void SelectLastUserMessage()
	{
		if (lastPlayerItem != null)
		{
			lastPlayerItem.ShowOmonimWordInText();
		}
	}


	/// <summary>
	/// Closes the chat by flagging a synthesis timeout, marking the chat closed and dropping the
	/// queue. It then asks Chat to run the dialog at the last index of the pack before zeroing the
	/// position and pack size. With a pack size of 0, the index passed is -1.
	/// </summary>
	public void Purge()
	{
		DebugLog.Write(DebugLogType.ChatDebug, "===", "DialogList.Purge", "===");
		Synthesis.chatTimeOut = true;

		Chat.is_chat_open = false;

		Chat.instance.system_chat_synth_queue = new List<UIDialogListItem>();
		Chat.instance.CheckAndExecDialog(Chat.instance.max_messages_in_pack - 1);
		Chat.instance.current_chat_message_pos = 0;
		Chat.instance.max_messages_in_pack = 0;
	}


	/// <summary>
	/// In synthesMode "1", where items skip synthesis, this raises ChatMessageSpeechEnd itself so
	/// OnSpeechEnd still runs.
	/// </summary>
	IEnumerator SetReadyChat()
	{
		yield return new WaitForSeconds(0.2f);
		if(Chat.synthesMode == "1" )
		{
			EventDispatcher.SendEvent(EventName.ChatMessageSpeechEnd);
		}
		isChatReady = true;
	}
	/// <summary>
	/// Builds a history page and puts its items before the current children, so the page appears
	/// above them. Entries with no text, no dialog data and no separator flag are rewritten as
	/// "empty" and get no item. System select dialogs with the fixed no-answer text are destroyed;
	/// for the page's last entry this happens only when no system dialog is open.
	/// </summary>
	void AddHistoryProcess()
	{
		List<Transform> new_childs = new List<Transform>();
		UIDialogListItem item = null;
		int tick = 0;
		foreach (DC_ChatItem data in current_process_history.items)
		{
			GameObject go = null;
			
			if(data.text == "" && data.system_dialog_data == null && !data.is_date_separator)
			{
				data.text = "empty";
			}
			
			if (data.system)
			{
				if (data.text != "empty")
				{
					go = Lib.AddObject(systemItem.gameObject, rootItems);
					go.SetActive(true);
					go.transform.SetParent(rootItems);
					item = go.GetComponent<UIDialogListItem>();
					item.element_id = UIElementID.SYSTEM_CHAT;
					
					RectTransform rt = item.GetComponent<RectTransform>();
					
					rt.offsetMin = new Vector2(2, rt.offsetMin.y);
					rt.offsetMax = new Vector2(0, rt.offsetMax.y);

					lastItem = item;

					if (data == current_process_history.items[current_process_history.items.Count - 1])
					{
						if (InputFieldDialogButtonsController.system_dialog == null && data.system_dialog_data != null 
						    && data.system_dialog_data.command == "select" && data.system_dialog_data.answer == "Нет ответа")
						{
							item = null;
							GameObject.Destroy(go.gameObject);
						}
					}
					else
					{
						if(data.system_dialog_data != null && data.system_dialog_data.command == "select" && data.system_dialog_data.answer == "Нет ответа")
						{
							item = null;
							GameObject.Destroy(go.gameObject);
						}
					}
				}
			}
			else if (!data.is_date_separator)
			{
				if (data.text == "empty")
					continue;
				go = Lib.AddObject(userItem.gameObject, rootItems);
				go.SetActive(true);
				go.transform.SetParent(rootItems);
				item = go.GetComponent<UIDialogListItem>();
				item.element_id = UIElementID.CHAT;
				lastPlayerItem = item;
				RectTransform rt = item.GetComponent<RectTransform>();
				rt.offsetMin = new Vector2(2, rt.offsetMin.y);
				rt.offsetMax = new Vector2(0, rt.offsetMax.y);
			}
			else
			{
				go = Lib.AddObject(date_separator.gameObject, rootItems);
				go.SetActive(true);
				go.transform.SetParent(rootItems);
				item = go.GetComponent<UIDialogListItem>();
				item.element_id = UIElementID.CHAT_DATE_SEPARATOR;
				RectTransform rt = item.GetComponent<RectTransform>();
				rt.offsetMin = new Vector2(2, rt.offsetMin.y);
				rt.offsetMax = new Vector2(0, rt.offsetMax.y);
			}
			// item carries over from earlier iterations, and the "empty" check keeps a stale item
			// from being added twice.
			if (item != null && data.text != "empty")
			{
				if (data.system_dialog_data == null)
				{
					item.SetData(data, true);
				}
				else
				{
					item.SetSystemDialog(data.system_dialog_data, true);
				}
				new_childs.Add(item.transform);
				tick++;
			}
		}
		// Count of items built from this page. LateUpdate uses it as the index of the first
		// previously shown child.
		current_history_messages_count = tick;
		if (childs != null)
		{
			foreach (Transform transform in childs) 
			{
				new_childs.Add(transform);
			}

		}
		else
		{
			isNewMessage = true;
		}
		childs = new_childs;
		scrollbar.value = 0;
		isChildCountChanged = true;

		StartCoroutine(SetReadyChat());
	}
	/// <summary>
	/// Appends the one-character string in args[0] to the last system item's label and applies the
	/// same 120-pixel follow rule.
	/// </summary>
	private void ChatMessageAddChar(object[] args)
	{
		if (lastItem == null)
			return;

		string symbol = (string)args[0];

		lastItem.labelText.text += symbol;
		
		if( Input.GetMouseButton(0) )
		{
			scrollDown = false;
		}
		else
		{
			scrollDown = (topPos - rt.anchoredPosition.y) < 120;
		}
	}
	private void ScreenResized()
	{
		scrollDown = true;
	}
	/// <summary>
	/// Each frame this processes a pending history page, restacks active children with 6-pixel
	/// gaps, sizes the content to listHeight minus 10 and clamps the scroll. It then handles input
	/// and auto-scroll. For items 40 and 60 high, they sit at 0 and -46, listHeight is 112 and the
	/// content is 102; with an 80-pixel viewport, topPos is 22.
	/// </summary>
	void LateUpdate()
	{
		if (started)
		{
			scrollbar.value = 0;
			scrollDown = true;
		}

		listHeight = 0;

		float containerHeight;
		if (isHistoryCome)
		{
			if(isChatReady)
			{
				isChatReady = false;
			}

			isHistoryCome = false;
			AddHistoryProcess();
		}

		if (childs != null && childs.Count > 0)
		{
			containerHeight = transform.parent.GetComponent<RectTransform>().rect.height;
			
			int ind = 0;

			foreach (Transform t in childs)
			{
				if (!t.gameObject.activeSelf)
				{
					continue;
				}
				RectTransform rt = t.GetComponent<RectTransform>();
				rt.anchoredPosition3D = new Vector3(0, -listHeight, 0);
				listHeight += ((int)rt.rect.height + 6);
				ind++;
			}

			rt.sizeDelta = new Vector2(0, listHeight - 10);
			topPos = rt.sizeDelta.y - containerHeight;

			// Keeps the view from scrolling past the end of the content.
			if (rt.sizeDelta.y > containerHeight)
			{
				if (rt.anchoredPosition.y > (topPos))
				{
					rt.anchoredPosition = new Vector2(0, topPos);
				}
			}

			// When the content fits, this stops before scrollbar visibility, input tracking and
			// auto-scroll.
			if (topPos < 0 || MainModel.instance == null) return;

			if (MainModel.instance.dialog_model.current_state == DialogueStates.COMICS)
			{
				// The scrollbar shows only in the COMICS state, and only when its handle covers
				// less than 90% of the track.
				scrollbar.gameObject.SetActive(scrollbar.size < 0.9f);
			}
			else
			{
				scrollbar.gameObject.SetActive(false);
			}

			// After a history load of more than 20 children, this keeps the view on the first
			// earlier child until the list is ready. With topPos 1000 and that child at -400, the
			// value is (1000 - 400 + 15) / 1000 = 0.615.
			if (!isChatReady && childs.Count > 20 && childs.Count > 0 && childs.Count != current_history_messages_count)
			{
				float val = ((topPos + childs[current_history_messages_count].GetComponent<RectTransform>().anchoredPosition.y + 15) / topPos);
				scrollbar.value = val;
			}
		}

		if (Input.GetMouseButton(0) || Input.mouseScrollDelta != Vector2.zero)
		{
			scrollDown = false;
			isChildCountChanged = false;
		}
		else
		{
			if (childs != null && childs.Count > 0)
				isChildCountChanged = true;
		}

		if(Input.GetMouseButton(0))
		{
			isMousePressed = true;
		}

		// A release checks whether the list has reached the end that loads older history.
		if(Input.GetMouseButtonUp(0))
		{
			isMousePressed = false;
			OnScrollChanged();
		}

		// Snaps straight to topPos; newY ends as topPos whatever the Lerp returned.
		if (scrollDown && scrollbar.value < 0.1)
		{
			float newY = rt.anchoredPosition.y;

			newY = Mathf.Lerp(rt.anchoredPosition.y, topPos, Time.deltaTime * 1f);
			newY = topPos;

			rt.anchoredPosition = new Vector2(0, newY);
		}
	}
}
