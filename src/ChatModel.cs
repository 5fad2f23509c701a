/*
 * Holds one partner's message history and pages it for the view, 20 messages a page, with page 0
 * the newest. Init creates a ChatHistoryCore, and loaders ask it for one archived day at a time
 * through GetArchiveFor, stepping the day offset back until the wanted page can be filled or the
 * archive reports its end. Chunks of each day arrive in CreateStartHistoryChatData, and
 * ParseReadyDayMessages rebuilds raw_history oldest-first and answers the waiting callback. Live
 * messages that arrive before loading finishes are buffered and merged afterwards, and offline
 * copies that match a recent history message are dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;


/// <summary>
/// Init must run before any loading call, since every archive request goes through the
/// ChatHistoryCore it creates.
/// </summary>
public class ChatModel {

    public const string TRACE_USER_LOGIN = "demo_user";
	/// <summary>
	/// Page size, and also the unit ParseReadyDayMessages uses to decide whether older days are
	/// still needed.
	/// </summary>
	public const int MAX_CHAT_MESSAGE_ON_PAGE = 20;

	public string input_field_message = string.Empty;
	public ChatState current_chat_state = ChatState.ACTIVE;

	/// <summary>
	/// Counts system messages that arrive while this chat is not the open one; requesting the first
	/// page resets it to 0.
	/// </summary>
	public int unread_messages_count = 0;
	public DC_SystemMessage last_system_dialog_in_history;

	/// <summary>
	/// Read by CheckAllHistoryLoaded for every friend; set only when a load ends on the first-page
	/// path.
	/// </summary>
	public bool is_history_loaded = false;

	bool history_ended = false;
	/// <summary>
	/// Set when any load finishes; from then on AddCurrentMessageToHistory appends to raw_history
	/// instead of buffering.
	/// </summary>
	bool isHistoryLoaded = false;

	string _user_jid = string.Empty;
	/// <summary>
	/// max_offline_messages counts every offline message received, offline_message_count those
	/// checked since the last load; their difference sizes the duplicate look-back window.
	/// </summary>
	int offline_message_count = 0;
	int max_offline_messages = 0;
	bool define_message_count_started = false;
	bool launch_history_loaded = false;

	/// <summary>
	/// Day offset passed to GetArchiveFor: 0 at first, then decremented once for each older day
	/// requested.
	/// </summary>
	int _current_day_offset = 0;
	int _pages = 0;
	int _current_page = 0;
	/// <summary>
	/// Kept so ParseReadyDayMessages can answer the right caller once an asynchronous load
	/// completes.
	/// </summary>
	System.Action<DC_ChatHistory> history_create_view_callback;
	System.Action<DC_ChatHistory> get_history_next_page_callback;

	/// <summary>
	/// raw_history is the merged list, oldest first; current_messages buffers live messages until
	/// the load completes.
	/// </summary>
	DC_ChatHistory raw_history;
	DC_ChatHistory current_messages;
	ChatHistoryCore history;

	CultureInfo provider = CultureInfo.InvariantCulture;
	TimeZone current_time_zone = TimeZone.CurrentTimeZone;
	DateTime test_offline_date;

	public void Purge() {
		if (history != null) {
			history.Purge();
		}
	}

	public void Init(string user_jid) {
		_user_jid = user_jid;
		history = new ChatHistoryCore();
		history.Init(_user_jid);
	}

	public void LoadStartHistory() {
		raw_history = new DC_ChatHistory();
		raw_history.items = new List<DC_ChatItem>();
		if (_user_jid.IndexOf("system") == -1) {
			// для системных диалогов история не загружается
			history.GetArchiveFor(_current_day_offset,CreateStartHistoryChatData);
		}
	}

	/// <summary>
	/// histories holds the loaded days newest-first, in the order they were fetched;
	/// current_history collects the chunks of the day being received.
	/// </summary>
	List<DC_ChatHistory> histories;
	DC_ChatHistory current_history;

	/// <summary>
	/// Answers at once from cached history, or later from ParseReadyDayMessages once the archive
	/// replies. Partner ids containing "system" go through GetFirstPageOfHistoryWithPause only on
	/// the first call.
	/// </summary>
	public void GetHistoryFirstPageAsync(System.Action<DC_ChatHistory> callback) {
		history_create_view_callback = callback;
		_current_page = 0;
		if (_user_jid.IndexOf("system") > -1 && !launch_history_loaded) {
			GetFirstPageOfHistoryWithPause();
		}
		else {
			if (raw_history == null || raw_history.items.Count == 0) {
				raw_history = new DC_ChatHistory();
				raw_history.items = new List<DC_ChatItem>();
				history.GetArchiveFor(_current_day_offset, CreateStartHistoryChatData);
			}
			else {
				DC_ChatHistory startchat = GetHistoryChatPage(_current_page);
				history_create_view_callback(startchat);
			}
			unread_messages_count = 0;
			EventDispatcher.SendEvent(EventName.ResetUnreadMessages);
		}
	}

	/// <summary>
	/// Same steps as the other branch, but it also sets launch_history_loaded so later calls take
	/// that branch.
	/// </summary>
	private void GetFirstPageOfHistoryWithPause() {
		if (raw_history == null || raw_history.items.Count == 0) {
			raw_history = new DC_ChatHistory();
			raw_history.items = new List<DC_ChatItem>();
			history.GetArchiveFor(_current_day_offset, CreateStartHistoryChatData);
		}
		else {
			DC_ChatHistory startchat = GetHistoryChatPage(_current_page);
			history_create_view_callback(startchat);
		}
		unread_messages_count = 0;
		EventDispatcher.SendEvent(EventName.ResetUnreadMessages);
		launch_history_loaded = true;
	}

	/// <summary>
	/// Serves the next cached page at once while _current_page &lt; _pages; otherwise it loads one
	/// older day and ParseReadyDayMessages answers. If the history has ended and no cached page is
	/// left, the callback is not called.
	/// </summary>
	public void GetHistoryNextPageAsync(System.Action<DC_ChatHistory> callback) {
		get_history_next_page_callback = callback;
		if (_current_page < _pages) {
			_current_page++;
			get_history_next_page_callback(GetHistoryChatPage(_current_page));
		}
		else if (!history_ended) {
			_current_day_offset--;
			history.GetArchiveFor(_current_day_offset, CreateStartHistoryChatData);
		}

	}

	/// <summary>
	/// True means add the message: items from start_history_message_count down to start_index must
	/// all differ from it. Example: 39, with max 3 and count 1, gives start_index 36, so items 39
	/// to 36 are checked; a negative start_index adds without checking.
	/// </summary>
	private bool CompareOfflineMessageDateWithLast(DC_ChatItem offline_message) {
		int start_index = start_history_message_count - (max_offline_messages - offline_message_count + 1);
		if (start_index < 0) {
			return true;
		}
		bool result = true;
		for (int i = start_history_message_count; i >= start_index; i--) {
			result = result && CompareHistoryMessages(offline_message, raw_history.items[i]);
		}
		return result;
	}

	/// <summary>
	/// Returns false only for a duplicate, meaning the same text and a time gap whose hour and
	/// minute parts are zero and whose seconds part lies between -3 and 3.
	/// </summary>
	private bool CompareHistoryMessages(DC_ChatItem income_message, DC_ChatItem history_message) {
		string income_message_additional_info = income_message.additional_info;
		DateTime history_message_raw_date = history_message.raw_date;
		if (income_message.text == history_message.text) {
			DateTime income_date = CreateDateFromOfflineString(income_message_additional_info);
			TimeSpan span = income_date.Subtract(history_message_raw_date);
			if (span.Hours == 0 && span.Minutes == 0 && span.Seconds < 4 && span.Seconds > -4) {
				return false;
			}
			return true;
		}
		return true;
	}

	/// <summary>
	/// Takes 17 characters starting 7 after "stamp=": year, month, day, one skipped character, then
	/// an 8-character time. It rebuilds them to fit the invariant "u" pattern and converts the
	/// result to local time.
	/// </summary>
	private DateTime CreateDateFromOfflineString(string offline_date) {
		string time_str = offline_date.Substring(offline_date.IndexOf("stamp="));
		string numbers_str = time_str.Substring(7, 17);
		string year_str = numbers_str.Substring(0, 4);
		string month_str =  numbers_str.Substring(4,2);
		string day_str = numbers_str.Substring(6,2);
		string time = numbers_str.Substring(9);
		string str_result = year_str + "-" + month_str + "-" + day_str + " " + time + "Z";
		return current_time_zone.ToLocalTime(DateTime.ParseExact(str_result, "u",provider));
	}

	/// <summary>
	/// Before loading ends, messages are only buffered, and offline ones (non-null additional_info)
	/// raise max_offline_messages. After it, an offline message is appended only if
	/// CompareOfflineMessageDateWithLast finds no match.
	/// </summary>
	public void AddCurrentMessageToHistory(DC_ChatItem message) {
		if (isHistoryLoaded) {
			if (message.system_dialog_data != null) {
				last_system_dialog_in_history = message.system_dialog_data;
			}
			if (raw_history.items.Count > 0) {
				int last_message_time = raw_history.items.Count - 1;
				if (message.additional_info != null) {
					max_offline_messages++;
					offline_message_count++;
					if (CompareOfflineMessageDateWithLast(message)) {
						raw_history.items.Add(message);
					}
				}
				else {
					raw_history.items.Add(message);
				}

			}
			else {
				raw_history.items.Add(message);
			}
		}
		else {
			if (current_messages == null) {
				current_messages = new DC_ChatHistory();
				current_messages.items = new List<DC_ChatItem>();
			}
			current_messages.items.Add(message);
			if (message.additional_info != null) {
				max_offline_messages++;
			}

		}
		// Only system messages count as unread, and only while the chat is closed or another
		// partner's chat is open.
		if (!Chat.is_chat_open || Chat.currentUser.id != _user_jid) {
			if (message.system) {
				unread_messages_count++;
			}
		}
		EventDispatcher.SendEvent(EventName.UpdateUnreadMessages);
	}

	private IEnumerator DefineOfflineMessagesCount() {
		yield return new WaitForSeconds(0.5f);

	}

	/// <summary>
	/// Scans from the newest item and skips date separators, empty text and the chs:a, chs:c and
	/// chs:t texts.
	/// </summary>
	public DC_ChatItem GetLastChatMessage() {
		if (raw_history == null || raw_history.items == null) {
			RomanStaticInfo.ErrorLog(" Raw History IS Null");
			return null;
		}
		if (raw_history.items.Count > 0) {
        	for (int i = raw_history.items.Count - 1; i >= 0; i--) {
				DC_ChatItem message = raw_history.items[i];
				if (message.text != null &&
					!message.is_date_separator && 
					message.text != string.Empty && 
					message.text != "chs:a" &&
					message.text != "chs:c" &&
					message.text != "chs:t") {
					return message;
				}
			}
			return null;
		}
		return null;
	}

	public DateTime GetLastMessageDate() {
		if (raw_history == null || raw_history.items == null) {
			RomanStaticInfo.ErrorLog(" Raw History IS Null");
			return DateTime.MinValue;
		}
		if (raw_history.items.Count > 0) {
			return raw_history.items[raw_history.items.Count - 1].raw_date;
		}
		return DateTime.MinValue;
	}

	private void CurrentMessageProcess(DC_ChatHistory history) {

	}

	/// <summary>
	/// Index of the last archived message; duplicate checks look back from here.
	/// </summary>
	int start_history_message_count = 0;
	/// <summary>
	/// The history parameter is one chunk of a day and shadows the ChatHistoryCore field; isLast
	/// marks the day's final chunk, and a null chunk moves on to the previous day.
	/// </summary>
	public void CreateStartHistoryChatData(DC_ChatHistory history, bool isLast, bool history_ended = false) {
		if (history_ended) {
			this.history_ended = true;
			ParseReadyDayMessages(true);
			return;
		}
		if (history == null && !history_ended) {
			GetPreviousDayHistory();
			return;
		}
		if (histories == null) {
			histories = new List<DC_ChatHistory>();
			current_history = new DC_ChatHistory();
			current_history.items = new List<DC_ChatItem>();
		}
		foreach (DC_ChatItem message in history.items) {
			current_history.items.Add(message);
		}
		if (isLast) {
			ParseReadyDayMessages();
		}
	}

	/// <summary>
	/// Keeps loading older days until raw_history holds 20 × (_current_page + 1) items; for
	/// example, page 1 with 30 items asks for another day. It then merges the buffered messages and
	/// answers one callback.
	/// </summary>
	private void ParseReadyDayMessages(bool history_ended = false) {
		if (!history_ended) {
			histories.Add(current_history);
			CreateRawHistorySequence();
		}

		if (raw_history.items.Count < (MAX_CHAT_MESSAGE_ON_PAGE * (_current_page + 1)) && !history_ended) {
			GetPreviousDayHistory();
			return;
		}

		// Fixed before the buffer is merged, so the look-back starts at the end of the archived
		// messages.
		start_history_message_count = raw_history.items.Count - 1;
		offline_message_count = 0;
		isHistoryLoaded = true;
		if (current_messages != null && current_messages.items.Count > 0) {
			foreach (DC_ChatItem message in current_messages.items) {
				if (message.additional_info == null) {
					raw_history.items.Add(message);
				}
				else {
					offline_message_count++;
					if (CompareOfflineMessageDateWithLast(message)) {
						raw_history.items.Add(message);
					}
				}
			}
			current_messages.items = new List<DC_ChatItem>();
		}

		if (get_history_next_page_callback != null) {
			_current_page++;
			get_history_next_page_callback(GetHistoryChatPage(_current_page));
			return;
		}
		if (_user_jid.IndexOf("system") == -1) {
			GetHistoryChatPage(0);
		}
		if (history_create_view_callback != null) {
			history_create_view_callback(GetHistoryChatPage(0));
		}
		is_history_loaded = true;
		Chat.is_history_inited = true;

		CheckAllHistoryLoaded();
	}

	private void GetPreviousDayHistory() {
		_current_day_offset--;
		history.GetArchiveFor(_current_day_offset, CreateStartHistoryChatData);
	}

	/// <summary>
	/// Joins the days oldest-first and then re-appends earlier raw_history items that are missing.
	/// histories is reversed back afterwards. _pages uses integer division, so 45 items give 2.
	/// </summary>
	private void CreateRawHistorySequence() {
		DC_ChatHistory shown_history = raw_history;
		histories.Reverse();
		raw_history = new DC_ChatHistory();
		raw_history.items = new List<DC_ChatItem>();
		foreach (DC_ChatHistory history in histories) {
			foreach (DC_ChatItem message in history.items) {
				raw_history.items.Add(message);
			}
		}
		histories.Reverse();
		// живые сообщения, пришедшие после загрузки истории, остаются в конце
		foreach (DC_ChatItem message in shown_history.items) {
			if (!raw_history.items.Contains(message)) {
				raw_history.items.Add(message);
			}
		}
		_pages = Mathf.CeilToInt(raw_history.items.Count / MAX_CHAT_MESSAGE_ON_PAGE);
		current_history = new DC_ChatHistory();
		current_history.items = new List<DC_ChatItem>();
	}

	/// <summary>
	/// With no friends, all_loaded stays true.
	/// </summary>
	private void CheckAllHistoryLoaded() {
		bool all_loaded = true;
		foreach (KeyValuePair<string, UserModel> pair in MainModel.instance.friends) {
			all_loaded = all_loaded && (pair.Value.user_chat.is_history_loaded);
		}
		if (all_loaded) {
			Chat.is_history_inited = true;
		}
	}

	/// <summary>
	/// end_index is fixed before start_index is clamped, so the oldest page comes out short instead
	/// of overlapping. Example: 25 items on page 1 give start -15 and end 5, which clamps to items
	/// 0 to 4.
	/// </summary>
	private DC_ChatHistory GetHistoryChatPage(int page) {
		int start_index = raw_history.items.Count - (page + 1) * MAX_CHAT_MESSAGE_ON_PAGE;
		int end_index = start_index + MAX_CHAT_MESSAGE_ON_PAGE;
		if (start_index < 0) {
			start_index = 0;
		}
		DC_ChatHistory ch_history = new DC_ChatHistory();
		ch_history.items = new List<DC_ChatItem>();
		for (int i = start_index; i<end_index; i++) {
			ch_history.items.Add(raw_history.items[i]);
		}
		return ch_history;
	}

	/// <summary>
	/// Here page 1 is the newest 20 items, and toEnd extends the slice to the newest item; for
	/// example, 50 items with page 2 and toEnd give items 10 to 49.
	/// </summary>
	private DC_ChatHistory GetHistoryChatPage(int page, bool toEnd) {
		int start_index = raw_history.items.Count - page * MAX_CHAT_MESSAGE_ON_PAGE;
		int end_index = 0;
		if (toEnd) {
			end_index = raw_history.items.Count;
		}
		else {
			end_index = start_index + MAX_CHAT_MESSAGE_ON_PAGE;
		}
		if (start_index < 0) {
			start_index = 0;
		}
		DC_ChatHistory ch_history = new DC_ChatHistory();
		ch_history.items = new List<DC_ChatItem>();
		for (int i = start_index; i<end_index; i++) {
			ch_history.items.Add(raw_history.items[i]);
		}
		return ch_history;
	}
}
