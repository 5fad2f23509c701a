/// <summary>
/// Old name of the dialog states: COMICS is the full-screen chat.
/// </summary>
public static class DialogueStates
{
	public const ChatVisualState COMICS = ChatVisualState.FULL;
}
