/// <summary>
/// String names for the chat history get, set and chat initialisation events.
/// </summary>
public class ChatEvents {

	public const string GET_CHAT_HISTORY = "get_chat_history";
	public const string SET_CHAT_HISTORY = "set_chat_history";
	public const string CHAT_INIT = "chat_init";
}
