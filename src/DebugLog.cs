/*
 * Logs to the Unity console with a clock prefix, filtered per message type by a table built lazily
 * from the types list of the scene's DebugLog component. Typed messages use a per-type format
 * string, are cut at 3000 characters, and have any unclosed rich-text tags closed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DebugLog : MonoBehaviour 
{
    static Dictionary<DebugLogType, DC_DebugLogType> dtypes;

    public static DebugLog instance;
 
    public List<DC_DebugLogType> types;

    public static void Write (object arg)
    {
	    // Untyped messages are gated by the entry for the None type.
	    if (!Init()) return;

        if (dtypes[DebugLogType.None].enabled) 
            UnityEngine.Debug.Log ("<color=yellow>[" + DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second + "]</color> " + arg);
    }

    public static void Write (DebugLogType type, params object[] args)
    {
        if (!Init()) return;

        // Any failure, such as a format string asking for more arguments than were given, drops
        // the message silently.
        try {
            if (dtypes.ContainsKey(type) && dtypes[type].enabled) {
                string target = string.Format(dtypes[type].format, args) + "\n";

                if (target.Length > 3000) {
                    target = target.Substring(0, 3000) + " ...\n";
                    target = CorrectTags(target, "color");
                    target = CorrectTags(target, "i");
                    target = CorrectTags(target, "b");
                }

                UnityEngine.Debug.Log ("<color=yellow>[" + DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second + "]</color> " + target);
            }
        } catch (Exception) {
        }
    }
    
    static int GetCountWords(string str, string value)
    {
        if (str.Length == 0 || value.Length == 0) return 0;
     
        int length_a = str.Length;
        int length_b = str.Replace(value, string.Empty).Length;
     
        // Occurrences are counted by length loss: "<b>x<b>" with "<b" drops from 7 to 3
        // characters, and (7−3)/2 = 2.
        return (length_a - length_b) / value.Length;
    }

    static string CorrectTags(string target, string tag)
    {
        int n_a = GetCountWords (target, "<" + tag);
        int n_b = GetCountWords (target, "</" + tag);

        // One closing tag is appended per excess opening tag; closing tags are never removed.
        if (n_a > n_b) {
            for (int i=0; i<n_a - n_b; i++) {
                target = target + "</" + tag + ">";
            }
        }

        return target;
    }
    
    static bool Init()
    {
        // Until a DebugLog exists, every call returns false and retries the lookup. Each type must
        // appear only once in types, since Dictionary.Add throws on a duplicate.
        if (instance == null)
        {
            instance = FindObjectOfType<DebugLog>();
            dtypes = new Dictionary<DebugLogType, DC_DebugLogType>();

            if (instance == null) return false;

            foreach (DC_DebugLogType t in instance.types) {
                dtypes.Add (t.type, t);
            }
        }

        return true;
    }

    void Awake()
    {
        Init();
    }
}

[Serializable]
public class DC_DebugLogType
{
    public DebugLogType type;
    public string format;
    public bool enabled;
}
