using System;

/// <summary>
/// One row of a chat: a message, an answer to a system question, or a day separator.
/// </summary>
[Serializable]
public class DC_ChatItem
{
	/// <summary>
	/// True for incoming rows, from the system or from a friend.
	/// </summary>
	public bool system;
	/// <summary>
	/// Short name of the author: Login.login for own rows, the sender's name for incoming ones.
	/// </summary>
	public string info;
	public string datetime;
	public string text;
	public DateTime raw_date;
	/// <summary>
	/// Full JID of the author.
	/// </summary>
	public string from;
	public bool is_date_separator;
	/// <summary>
	/// The XMPP "Other" XML of an offline message (with its stamp), null otherwise.
	/// </summary>
	public string additional_info;
	public bool is_spoiler;
	/// <summary>
	/// Caption of a spoiler row; callers compare it with "".
	/// </summary>
	public string label = string.Empty;
	/// <summary>
	/// The parsed live system message, handed to synthesis.
	/// </summary>
	public DC_SystemMessage systemMessage;
	/// <summary>
	/// A system question ("select") restored from history.
	/// </summary>
	public DC_SystemMessage system_dialog_data;
}
