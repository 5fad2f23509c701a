/*
 * Plays a lecture as a chain of dispatcher events. A LectureInfo event carries the lecture id,
 * which is sent in a lecture-text request; if the license check refuses that method, a payment
 * dialog request is sent instead. When the text job returns, the sections are sorted by ls_num and
 * a start-play request is sent. That job's result shows the controls, announces the lecture and
 * the section, and starts playback. LateUpdate then feeds one text item at a time to speech, waits
 * on Synthesis.busy, and moves to the next section when a section runs out, while the button
 * handlers share the section and text indices and the played and sendText flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerLecture : MonoBehaviour
{
	public GameObject buttons;

	public Caltevex.UIButton buttonPlay;

	public Caltevex.UIButton buttonPause;

	public Caltevex.UIButton buttonPrev;

	public Caltevex.UIButton buttonNext;

	public Caltevex.UIButton buttonAsk;

	public GameObject inputField;

	public RectTransform messages;

	DC_LectureInfo info;

	DC_Lecture lecture;

	bool wait;
	
	public DC_LectureSection currentSection;

	public int currentSectionIndex;

	public int currentTextIndex;

	/// <summary>
	/// True while LateUpdate should keep feeding text; Pause and Stop clear it.
	/// </summary>
	public bool played;

	/// <summary>
	/// Set after a text item is sent and kept until Synthesis reports busy, so the next item is
	/// never sent before speech for the current one has started.
	/// </summary>
	public bool sendText;

	/// <summary>
	/// Vertical shift in pixels, set to 60 by Play and _Ask, which move the layout by it in
	/// opposite directions.
	/// </summary>
	public static int offset;

	/// <summary>
	/// Static flag set when a lecture is requested and cleared by Stop.
	/// </summary>
	public static bool active = false;

	/// <summary>
	/// Spoken when Next runs past the last section; a default message is filled in if it is still
	/// empty.
	/// </summary>
	public static string endLecture;

	void Awake ()
	{
		// Controls stay hidden until the start-play job comes back.
		buttons.SetActive (false);
		EventDispatcher.Add (EventName.LectureInfo, LectureInfo);
		EventDispatcher.Add (EventName.LicenseNo, LicenseNo);
		EventDispatcher.Add (EventName.JobResult, JobResult);
		// Opening the bottom menu stops the lecture.
		EventDispatcher.Add (EventName.BottomMenu, Stop);
	}

	void LectureInfo (params object[] args)
	{
		active = true;
		string data = (string)args[0];
		info = DataClass.ToObject<DC_LectureInfo> (data);
		// The reply arrives through JobResult, or through LicenseNo when the request is refused.
		EventDispatcher.SendEvent (EventName.Request, Agent.LICENSE_AGENT, Method.GET_LECTURE_TEXT, "{\"l_id\":\"" + info.l_id + "\"}");
		wait = true;
	}

	void LicenseNo (params object[] args)
	{
		string method = (string)args[0];
		// Only refusals of the lecture-text request open the payment dialog; refusals of other
		// methods are ignored.
		if (method != "getLectureText")
			return;
		EventDispatcher.SendEvent (EventName.Request, Agent.DIALOG, Method.PAY_PROCESS, "{\"l_id\":" + info.l_id + "}");
	}

	void JobResult (params object[] args)
	{
		DC_Job job = (DC_Job)args[0];
		if (job.method.agentName == Agent.LICENSE_AGENT && job.method.name == Method.GET_LECTURE_TEXT)
		{
			string result = Caltevex.Lib.DecodeJsonString (job.result);
			lecture = DataClass.ToObject<DC_Lecture> (result);

			// An empty lecture leaves the player idle: no start-play request is sent, so the
			// controls never appear.
			if (lecture.response.sections.Count == 0)
				return;

			currentSectionIndex = 0;
			// Sorts in place by ascending ls_num, so list order becomes playback order; sections
			// numbered 3, 1, 2 end up as 1, 2, 3.
			lecture.response.sections.Sort (delegate( DC_LectureSection x, DC_LectureSection y){
				if (x.ls_num < y.ls_num)
					return -1;
				if (x.ls_num > y.ls_num)
					return 1;
				return 0;
			});
			currentSectionIndex = 0;
			// Starts at -1 because LateUpdate increments before reading, so the first item read is
			// index 0.
			currentTextIndex = -1;
			currentSection = lecture.response.sections [currentSectionIndex];
			// With a single section, both Prev and Next start disabled.
			buttonPrev.disabled = currentSectionIndex <= 0;
			buttonNext.disabled = currentSectionIndex >= lecture.response.sections.Count - 1;
			
			EventDispatcher.SendEvent (EventName.Request, Agent.DIALOG, Method.START_PLAY_LECTURE, "{\"l_id\":\"" + info.l_id + "\"}");
		}
		if (job.method.agentName == Agent.DIALOG && job.method.name == Method.START_PLAY_LECTURE)
		{
			buttons.SetActive (true);
			inputField.SetActive (false);
			EventDispatcher.SendEvent (EventName.Request, Agent.DIALOG, Method.SAY_MESSAGE_METHOD, "{\"text\":\"Лекция: " + EscapeJson (lecture.response.l_name) + "\",\"toXmpp\":true}");
			EventDispatcher.SendEvent (EventName.Request, Agent.DIALOG, Method.SAY_MESSAGE_METHOD, "{\"text\":\"Раздел: " + EscapeJson (currentSection.ls_name) + "\",\"toXmpp\":true}");
			// The controls are dimmed and ignore clicks for five seconds; _Unblock restores them.
			buttons.GetComponent<CanvasGroup> ().alpha = 0.4f;
			buttons.GetComponent<CanvasGroup> ().blocksRaycasts = false;
			Play ();
			StartCoroutine (_Unblock ());
		}
		if (job.method.agentName == Agent.DIALOG && job.method.name == Method.SAY_MESSAGE_METHOD)
		{
			string data = Caltevex.Lib.DecodeJsonString (job.result);
		}
	}

	IEnumerator _Unblock ()
	{
		yield return new WaitForSeconds (5);
		buttons.GetComponent<CanvasGroup> ().alpha = 1;
		buttons.GetComponent<CanvasGroup> ().blocksRaycasts = true;
	}

	/// <summary>
	/// If Ask had disabled the ask button, Play re-enables it, hides the input field and undoes the
	/// shift _Ask applied: the grandparent's bottom edge moves down by offset and this panel moves
	/// up by the same amount.
	/// </summary>
	public void Play ()
	{
		buttonPlay.gameObject.SetActive (false);
		buttonPause.gameObject.SetActive (true);
		played = true;
		if (buttonAsk.disabled)
		{
			buttonAsk.disabled = false;
			inputField.gameObject.SetActive (false);
			PlayerLecture.offset = 60;
			RectTransform rt1 = transform.parent.parent.GetComponent<RectTransform> ();
			rt1.offsetMin = new Vector2 (rt1.offsetMin.x, rt1.offsetMin.y - offset);
			RectTransform rt2 = GetComponent<RectTransform> ();
			rt2.offsetMax = new Vector2 (rt2.offsetMax.x, rt2.offsetMax.y + offset);
			rt2.offsetMin = new Vector2 (rt2.offsetMin.x, rt2.offsetMin.y + offset);
		}
	}

	public void Pause ()
	{
		buttonPlay.gameObject.SetActive (true);
		buttonPause.gameObject.SetActive (false);
		// Clearing sendText while currentTextIndex stays put means that resuming moves on to the
		// item after the one that was cut off.
		EventDispatcher.SendEvent (EventName.SpeechBreak);
		played = false;
		sendText = false;
	}

	public void Stop ()
	{
		// Play runs first so that a pending Ask layout shift is undone before the controls are
		// hidden; played is cleared again at the end.
		Play ();
		buttonPlay.gameObject.SetActive (true);
		buttonPause.gameObject.SetActive (false);
		EventDispatcher.SendEvent (EventName.SpeechBreak);
		EventDispatcher.SendEvent (EventName.Request, Agent.DIALOG, Method.STOP_PLAY_LECTURE, "{}");
		active = false;
		buttons.SetActive (false);
		inputField.SetActive (true);
		played = false;
	}

	public void Prev ()
	{
		Pause ();
		// Clamped at 0, so Prev on the first section restarts it from its first item.
		currentSectionIndex--;
		if (currentSectionIndex < 0)
			currentSectionIndex = 0;
		currentTextIndex = -1;
		currentSection = lecture.response.sections [currentSectionIndex];
		buttonPrev.disabled = currentSectionIndex <= 0;
		buttonNext.disabled = currentSectionIndex >= lecture.response.sections.Count - 1;
		EventDispatcher.SendEvent (EventName.Request, Agent.DIALOG, Method.SAY_MESSAGE_METHOD, "{\"text\":\"Раздел: " + EscapeJson (currentSection.ls_name) + "\",\"toXmpp\":true}");
		Play ();
	}

	public void Next ()
	{
		Pause ();
		// The buttons are updated before the range check, so running past the end leaves Next
		// disabled.
		currentSectionIndex++;
		buttonPrev.disabled = currentSectionIndex <= 0;
		buttonNext.disabled = currentSectionIndex >= lecture.response.sections.Count - 1;
		// Past the last section, the index is pulled back to the last one, the end message is
		// spoken and playback stays paused; currentTextIndex stays past the end, so pressing Play
		// leads straight back into Next and the same message.
		if (currentSectionIndex >= lecture.response.sections.Count)
		{
			currentSectionIndex = lecture.response.sections.Count - 1;
			if (string.IsNullOrEmpty (endLecture))
				endLecture = "Конец раздела лекции";
			EventDispatcher.SendEvent (EventName.Request, Agent.DIALOG, Method.SAY_MESSAGE_METHOD, "{\"text\":\"" + endLecture + "\",\"toXmpp\":true}");
			return;
		}
		currentTextIndex = -1;
		currentSection = lecture.response.sections [currentSectionIndex];
		EventDispatcher.SendEvent (EventName.Request, Agent.DIALOG, Method.SAY_MESSAGE_METHOD, "{\"text\":\"Раздел: " + EscapeJson (currentSection.ls_name) + "\",\"toXmpp\":true}");
		Play ();
	}

	public void Ask ()
	{
		// Sets the speech skip flag while Synthesis.wait is on, before pausing and opening the
		// question input.
		if (Synthesis.wait)
			Synthesis.skip = true;
		buttonAsk.disabled = true;
		Pause ();
		inputField.gameObject.SetActive (true);
		EventDispatcher.SendEvent (EventName.ChangeSystemChatStateVisual, true);
		StartCoroutine (_Ask ());
	}

	IEnumerator _Ask ()
	{
		// After 0.2 seconds, moves the grandparent's bottom edge up by offset and this panel down
		// by offset; Play reverses exactly this.
		yield return new WaitForSeconds (0.2f);
		PlayerLecture.offset = 60;
		RectTransform rt1 = transform.parent.parent.GetComponent<RectTransform> ();
		rt1.offsetMin = new Vector2 (rt1.offsetMin.x, rt1.offsetMin.y + offset);
		RectTransform rt2 = GetComponent<RectTransform> ();
		rt2.offsetMax = new Vector2 (rt2.offsetMax.x, rt2.offsetMax.y - offset);
		rt2.offsetMin = new Vector2 (rt2.offsetMin.x, rt2.offsetMin.y - offset);
		EventDispatcher.SendEvent (EventName.ResetChatInputSize);
	}

	/// <summary>
	/// While played, this waits until speech for the last sent item has started (busy) and then
	/// finished (not busy), and only then sends the next item.
	/// </summary>
	void LateUpdate ()
	{
		if (!played)
			return;
		if (sendText && !Synthesis.busy)
			return;
		sendText = false;
		if (Synthesis.busy)
			return;
		currentTextIndex++;
		// After the last item, Next moves to the following section, which resets currentTextIndex
		// to -1.
		if (currentTextIndex >= currentSection.lt_parsedata.Count)
		{
			Next ();
			return;
		}
		// Items are read by list position, not by their ind field.
		string text = currentSection.lt_parsedata [currentTextIndex].txt;
		EventDispatcher.SendEvent (EventName.Request, Agent.DIALOG, Method.SAY_MESSAGE_METHOD, "{\"text\":\"" + EscapeJson (text) + "\",\"toXmpp\":true}");
		sendText = true;
	}

	/// <summary>
	/// Returns the section with the smallest ls_num below 1000, or null if no section is below
	/// that.
	/// </summary>
	DC_LectureSection GetLectureSectionFirst ()
	{
		int ls_num = 1000;
		DC_LectureSection result = null;
		foreach (DC_LectureSection ls in lecture.response.sections)
		{
			if (ls.ls_num < ls_num)
			{
				ls_num = ls.ls_num;
				result = ls;
			}
		}
		return result;
	}

	DC_LectureSection GetLectureSectionNext ()
	{
		int ls_num = currentSection.ls_num++;
		DC_LectureSection result = null;
		foreach (DC_LectureSection ls in lecture.response.sections)
		{
			if (ls.ls_num == ls_num)
			{
				result = ls;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the item whose ind equals currentTextIndex, then advances the index.
	/// </summary>
	string GetText ()
	{
		string result = string.Empty;
		result = currentSection.GetText (currentTextIndex);
		currentTextIndex++;
		return result;
	}

	/// <summary>
	/// The text as a JSON string value: backslashes first, then quotes and line breaks.
	/// </summary>
	static string EscapeJson (string value)
	{
		if (value == null)
			return value;
		return value.Replace ("\\", "\\\\").Replace ("\"", "\\\"").Replace ("\n", "\\n").Replace ("\r", "\\r");
	}
}

/// <summary>
/// Parsed from the LectureInfo payload; only l_id is read here.
/// </summary>
public class DC_LectureInfo
{
	public int l_id;
	public int ls_id;
}

public class DC_Lecture
{
	public DC_LectureData response;
}

public class DC_LectureData
{
	public int l_id;
	public int l_num;
	public string l_name;
	public List<DC_LectureSection> sections;
}

public class DC_LectureSection
{
	public int ls_id;
	public int ls_num;
	public string ls_name;
	public List<DC_LectureSectionItem> lt_parsedata;

	/// <summary>
	/// Searches by the ind field rather than by list position, and returns an empty string when no
	/// item has that index.
	/// </summary>
	public string GetText (int index)
	{
		foreach (DC_LectureSectionItem item in lt_parsedata)
		{
			if (item.ind == index)
				return item.txt;
		}
		return string.Empty;
	}
}

public class DC_LectureSectionItem
{
	public int ind;
	public string txt;
}
