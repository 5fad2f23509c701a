/*
 * The chat with one partner, as UserModel.user_chat. Same members as ChatModel, but its history
 * comes from the server in one request (Method.GET_USER_CHAT_HISTORY) instead of the XMPP archive,
 * and is cut into pages of MAX_CHAT_MESSAGE_ON_PAGE rows here. Live rows that arrive before the
 * history are kept and appended after it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Caltevex;

public class ChatModelV2
{
	public const int MAX_CHAT_MESSAGE_ON_PAGE = 20;

	public string input_field_message = string.Empty;
	public ChatState current_chat_state = ChatState.ACTIVE;

	public int unread_messages_count = 0;
	public DC_SystemMessage last_system_dialog_in_history;

	public bool is_history_loaded = false;

	string user_name;
	string request;
	bool request_sent = false;
	int current_page = 0;

	List<DC_ChatItem> history = new List<DC_ChatItem>();
	List<DC_ChatItem> current_messages = new List<DC_ChatItem>();

	Action<DC_ChatHistory> history_callback;

	/// <summary>
	/// Takes the partner's bare user name.
	/// </summary>
	public void Init(string userName)
	{
		user_name = userName;
		request = "{\"username\":\"" + user_name + "\"}";
		EventDispatcher.Add(EventName.JobResult, JobResult);
	}

	/// <summary>
	/// Hands the newest page to the callback (null allowed), asking the server for the history
	/// first if it has not come yet, and clears the unread count.
	/// </summary>
	public void LoadStartHistoryAsync(Action<DC_ChatHistory> callback)
	{
		history_callback = callback;
		current_page = 0;
		if (is_history_loaded)
		{
			if (history_callback != null)
			{
				history_callback(GetHistoryChatPage(current_page));
			}
		}
		else if (!request_sent)
		{
			request_sent = true;
			EventDispatcher.SendEvent(EventName.Request, Agent.OPENFIRE_CALTEVEX_PLUGIN_AGENT, Method.GET_USER_CHAT_HISTORY, request);
		}
		unread_messages_count = 0;
		EventDispatcher.SendEvent(EventName.ResetUnreadMessages);
	}

	/// <summary>
	/// Hands the next older page to the callback; nothing when the history is all shown.
	/// </summary>
	public void LoadHistoryNextPageAsync(Action<DC_ChatHistory> callback)
	{
		if (!is_history_loaded || (current_page + 1) * MAX_CHAT_MESSAGE_ON_PAGE >= history.Count)
		{
			return;
		}
		current_page++;
		callback(GetHistoryChatPage(current_page));
	}

	public void AddCurrentMessageToHistory(DC_ChatItem message)
	{
		if (message.system_dialog_data != null)
		{
			last_system_dialog_in_history = message.system_dialog_data;
		}
		if (!is_history_loaded)
		{
			current_messages.Add(message);
		}
		else if (message.additional_info == null || !HistoryContains(message))
		{
			history.Add(message);
		}
		if (!Chat.is_chat_open || Chat.currentUser.id.Split('@')[0] != user_name)
		{
			if (message.system)
			{
				unread_messages_count++;
			}
		}
		EventDispatcher.SendEvent(EventName.UpdateUnreadMessages);
	}

	/// <summary>
	/// The newest row with text, skipping separators and chat-state commands; null if none.
	/// </summary>
	public DC_ChatItem GetLastChatMessage()
	{
		List<DC_ChatItem> items = is_history_loaded ? history : current_messages;
		for (int i = items.Count - 1; i >= 0; i--)
		{
			DC_ChatItem message = items[i];
			if (message.text != null &&
				!message.is_date_separator &&
				message.text != string.Empty &&
				message.text != "chs:a" &&
				message.text != "chs:c" &&
				message.text != "chs:t")
			{
				return message;
			}
		}
		return null;
	}

	public DateTime GetLastMessageDate()
	{
		List<DC_ChatItem> items = is_history_loaded ? history : current_messages;
		if (items.Count > 0)
		{
			return items[items.Count - 1].raw_date;
		}
		return DateTime.MinValue;
	}

	void JobResult(object[] args)
	{
		DC_Job job = (DC_Job)args[0];
		if (job.method.name != Method.GET_USER_CHAT_HISTORY || is_history_loaded)
		{
			return;
		}
		if (job.method.args.Count == 0 || Lib.DecodeJsonString(job.method.args[0].value) != request)
		{
			return;
		}

		DC_UserChatHistory answer = DataClass.ToObject<DC_UserChatHistory>(Lib.DecodeJsonString(job.result));
		if (answer != null && answer.response != null)
		{
			foreach (DC_UserChatHistoryItem item in answer.response)
			{
				AddHistoryItem(item);
			}
		}
		// Live rows that came during loading follow the history; an offline row the history
		// already holds is dropped.
		foreach (DC_ChatItem message in current_messages)
		{
			if (message.additional_info == null || !HistoryContains(message))
			{
				history.Add(message);
			}
		}
		current_messages.Clear();

		is_history_loaded = true;
		Chat.is_history_inited = true;
		if (history_callback != null)
		{
			history_callback(GetHistoryChatPage(current_page));
		}
	}

	/// <summary>
	/// Turns one stored message into a row, as ChatHistoryCore does with the archive: the body
	/// may be Base64, chat-state commands are skipped, and of the JSON messages only "text",
	/// "hideBlock" and "select" are kept. A day separator goes before the first row of each day.
	/// </summary>
	void AddHistoryItem(DC_UserChatHistoryItem item)
	{
		string text;
		try
		{
			text = Encoding.UTF8.GetString(Convert.FromBase64String(item.body));
		}
		catch (Exception)
		{
			text = item.body;
		}
		if (text == null || text == string.Empty || text == "chs:a" || text == "chs:c" || text == "chs:t")
		{
			return;
		}

		DC_ChatItem chat_item = new DC_ChatItem();
		chat_item.from = item.from;
		chat_item.info = item.from.Split('@')[0];
		chat_item.system = chat_item.info != Login.login;
		chat_item.raw_date = DateTime.Parse(item.date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal).ToLocalTime();
		chat_item.text = text;

		if (text.IndexOf("{") == 0)
		{
			if (chat_item.system)
			{
				DC_SystemMessage message = DataClass.ToObject<DC_SystemMessage>(text);
				if (message == null)
				{
					return;
				}
				if (message.command == "select")
				{
					message.message_time = chat_item.raw_date;
					chat_item.system_dialog_data = message;
					chat_item.text = string.Empty;
					last_system_dialog_in_history = message;
				}
				else if (message.command == "text" || message.command == "hideBlock")
				{
					chat_item.text = message.text;
					if (message.command == "hideBlock")
					{
						chat_item.is_spoiler = true;
						chat_item.label = message.label;
					}
				}
				else
				{
					return;
				}
			}
			else
			{
				SystemDialogAnswer answer = DataClass.ToObject<SystemDialogAnswer>(text);
				if (answer == null || answer.command != "select")
				{
					return;
				}
				chat_item.text = answer.value.label != null ? answer.value.label : answer.value.name;
				if (last_system_dialog_in_history != null)
				{
					last_system_dialog_in_history.answer = chat_item.text;
					last_system_dialog_in_history = null;
				}
			}
		}

		if (history.Count == 0 || history[history.Count - 1].raw_date.Date != chat_item.raw_date.Date)
		{
			DC_ChatItem separator = new DC_ChatItem();
			separator.raw_date = chat_item.raw_date;
			separator.is_date_separator = true;
			history.Add(separator);
		}
		history.Add(chat_item);
	}

	bool HistoryContains(DC_ChatItem message)
	{
		foreach (DC_ChatItem item in history)
		{
			if (item.text == message.text && item.from == message.from)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Page 0 is the newest MAX_CHAT_MESSAGE_ON_PAGE rows, page 1 the ones before them, and so on.
	/// </summary>
	DC_ChatHistory GetHistoryChatPage(int page)
	{
		int end_index = history.Count - page * MAX_CHAT_MESSAGE_ON_PAGE;
		int start_index = Math.Max(0, end_index - MAX_CHAT_MESSAGE_ON_PAGE);
		DC_ChatHistory ch_history = new DC_ChatHistory();
		ch_history.items = history.GetRange(start_index, end_index - start_index);
		return ch_history;
	}
}

/// <summary>
/// Answer of GET_USER_CHAT_HISTORY: the messages between the user and the partner, oldest first.
/// </summary>
[Serializable]
public class DC_UserChatHistory
{
	public List<DC_UserChatHistoryItem> response;
}

/// <summary>
/// One stored message: the author's full JID, the body as it was sent, and its UTC time
/// (yyyy-MM-ddTHH:mm:ssZ).
/// </summary>
[Serializable]
public class DC_UserChatHistoryItem
{
	public string from;
	public string body;
	public string date;
}
