using System;
using System.Collections.Generic;

/// <summary>
/// A page of chat history, oldest row first.
/// </summary>
[Serializable]
public class DC_ChatHistory
{
	public List<DC_ChatItem> items;
}
