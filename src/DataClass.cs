/*
 * JSON helpers: serialization goes through LitJson and deserialization through JsonFx.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DataClass {
    
    // json to class
    public static T ToObject<T>(string json)
    {
        try
        {
            return JsonFx.Json.JsonReader.Deserialize<T> (json);
        }
        catch (Exception) {
            // Any parse failure returns default(T), which is null for classes, so callers must
            // check for null.
            return default(T);
        }
    }

    // class to json
    public static string ToJson<T>(T data)
    {
        return LitJson.JsonMapper.ToJson(data);
    }
}

// menu
public class DC_Request_GetRoots
{
    public string begin;
    public string end;
    public int user_id;
    public List<int> rule_list;
    public string root;
}
