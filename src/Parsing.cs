/*
 * Sends text to the parsing agent and publishes the answer. ParsingAsk escapes backslashes and
 * then quotes in args[0], wraps it in a small JSON object with fixOmonims set to 1, and raises a
 * Request. JobResult ignores other agents, decodes the result string and broadcasts the
 * deserialized DC_Parsing as ParsingAnswer.
 */
using UnityEngine;
using Caltevex;

public class Parsing : MonoBehaviour
{
    void Awake()
    {
        EventDispatcher.Add(EventName.ParsingAsk, ParsingAsk);
        
        EventDispatcher.Add(EventName.JobResult, JobResult);
    }

    void ParsingAsk(object[] args)
    {
        string request = "{\"txt\":\"" + ((string)args[0]).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\"fixOmonims\":1}";
        EventDispatcher.SendEvent(EventName.Request, new object[] { Agent.PARSING, Method.ASK_PERFECT_QUESTION, request });
    }




    void JobResult(object[] args)
    {
        DC_Job job = (DC_Job)args[0];
        if (job.method.agentName != Agent.PARSING) return;

        string jsonStr = Lib.DecodeJsonString(job.result);

        DC_Parsing parsingAnswer = DataClass.ToObject<DC_Parsing>(jsonStr);

        EventDispatcher.SendEvent(EventName.ParsingAnswer, new object[] { parsingAnswer });
    }
}
