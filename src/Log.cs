/*
 * Stores each DC_Log that arrives through LogAdd in the logs list, then rebroadcasts it as
 * LogAdded.
 */
using UnityEngine;
using Caltevex;
using System.Collections.Generic;

public class Log : MonoBehaviour
{
    public List<DC_Log> logs;

    void Awake()
    {
        EventDispatcher.Add(EventName.LogAdd, LogAdd);

    }

    void LogAdd(object[] args)
    {
        DC_Log log = (DC_Log)args[0];
        logs.Add(log);
        EventDispatcher.SendEvent(EventName.LogAdded, log);
    }
}
