/*
 * Runs a question-and-answer dialog. DialogAsk sends the typed question as a request and shows a
 * loading indicator. JobResult, which receives every job result, picks out the answer reply,
 * appends it to the transcript and hides the indicator.
 */
using UnityEngine;
using System.Collections.Generic;
using Caltevex;
using Caltevex.Com.Agent;
using UnityEngine.UI;

public class UIPage_Answer : MonoBehaviour 
{
	public UIInputField labelInput;
	
	public UILabel labelText;
	
	UIWindow window;	
	
	void Awake() 
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
		
		EventDispatcher.Add(EventName.JobResult, JobResult);
	}		
	
	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta   = Vector2.zero;		
		window.IsOpen(true, args);		
		
		EventDispatcher.SendEvent( EventName.SplitterSetIndex, 1 );
		EventDispatcher.SendEvent( EventName.SplitterOn );
	}
	public void Hide(object[] args)
	{
		window.IsOpen(false, args);
	}
	void Remove()
	{
		Destroy(gameObject);
	}
		
	//==============================================
	// QUESTION ANSWER
	//==============================================
	public void DialogAsk()
	{
		if(labelInput.text == string.Empty) return;
		
		EventDispatcher.SendEvent( EventName.LoadingShow );
		
		EventDispatcher.SendEvent( EventName.Request, Agent.ANSWER, Method.ANSWER_QUESTION, "{\"key\":\"" + EscapeJson(labelInput.text) + "\"}" );

		// The transcript is replaced rather than appended, so only the latest question and its
		// answer are shown.
		labelText.text = "User:\n" +labelInput.text +"\n\n";		
		labelInput.text = string.Empty;
	}
	
	static string EscapeJson(string value)
	{
		if(value == null) return value;
		// Backslashes are escaped before quotes. In the other order the backslashes just added
		// would be doubled, turning a"b into a\\"b instead of a\"b.
		return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
	}
	
	void JobResult(object[] args)
	{
		DC_Job job = (DC_Job)args[0];
		
		if(job.method.agentName == Agent.ANSWER && job.method.name == Method.ANSWER_QUESTION)
		{	
			string result = Lib.DecodeJsonString(job.result);
			
			// The decoded result must contain a "response" key, because the dictionary indexer
			// throws KeyNotFoundException when it is absent.
			var res = DataClass.ToObject<Dictionary<string, string>>(result);
			
			labelText.text += "System:\n" + res["response"];
			
			EventDispatcher.SendEvent( EventName.LoadingHide );
		}
	}
}
