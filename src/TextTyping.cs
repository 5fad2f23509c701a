/*
 * Types strings into UI Text objects one character at a time. A TextTyping event queues a job for
 * a Text, with an optional delay per character that defaults to 0.1 seconds. Update appends a
 * character to each job whose timer has run out and drops jobs that are finished or replaced.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextTyping : MonoBehaviour
{
	List<DC_TextType> typings;

	void Awake ()
	{
		typings = new List<DC_TextType> ();
		EventDispatcher.Add (EventName.TextTyping, TextTypingStart);
	}

	void TextTypingStart (params object[] args)
	{
		DC_TextType typeInfo = new DC_TextType ();
		typeInfo.textObj = (Text)args [0];
		typeInfo.text = (string)args [1];
		typeInfo.speedTyping = 0.1f;
		if (args.Length > 2)
			typeInfo.speedTyping = (float)args [2];
		// Jobs with null or empty text are dropped.
		if (typeInfo == null || typeInfo.text == null || typeInfo.text == string.Empty)
			return;
		foreach (DC_TextType item in typings)
		{
			// A new job for the same Text replaces the old one: nulling textObj marks the old job
			// for removal in the next Update.
			if (item.textObj == typeInfo.textObj)
			{
				item.textObj = null;
				break;
			}
		}
		typings.Add (typeInfo);
	}

	void Update ()
	{
		if (typings == null || typings.Count == 0)
			return;

		typings.RemoveAll (item => item.textObj == null);
		foreach (DC_TextType item in typings)
		{
			item.timer -= Time.deltaTime;
			// The timer starts at 0, so the first character appears on the first frame; after
			// that, at most one character per job is added each frame.
			if (item.timer <= 0)
			{
				item.textObj.text += item.text.Substring (item.index, 1);
				item.index++;
				item.timer += item.speedTyping;
			}
		}
		typings.RemoveAll (item => item.index >= item.text.Length);
	}

	class DC_TextType
	{
		public Text textObj;
		public string text;
		public int index;
		public float timer;
		public float speedTyping = 0.1f;
	}
}
