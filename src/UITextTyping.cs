/*
 * Stores a string and hands this component to ChatMessageSynthesis listeners; with no label
 * assigned, SetText does nothing.
 */
using UnityEngine;
using Caltevex;

public class UITextTyping : MonoBehaviour
{
	public UILabel label;

	public int index;

	public string text;

	public bool active;

	public void SetText (string value)
	{
		if (label == null)
			return;
		text = value;
		EventDispatcher.SendEvent (EventName.ChatMessageSynthesis, this);
	}

	public void AddText (string value)
	{
		
	}

	void Update ()
	{
		if (!active)
			return;
	}
}

public class DC_TextTyping
{
}
