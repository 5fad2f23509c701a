/*
 * Reads a file from a LocalData folder beside the application data folder and hands its text to a
 * one-shot callback, or to CallKernelData when no callback is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Dumm : MonoBehaviour 
{
    AgentType socketType;
    Action<string> callBack;

    public void LoadLocalData(string file, Action<string> callBack)
    {
        // A single field holds the callback, so a later call replaces one that is still waiting.
        this.callBack = callBack;
        LoadLocalData (file);
    }

    public void LoadLocalData(string file)
    {
        StartCoroutine(LoadData(file));
    }

    IEnumerator LoadData(string file) 
    {
        string path = "file://" + Application.dataPath + "/../LocalData/" + file;
        WWW www = new WWW (path);
        yield return www;

        // On a load error nothing is called and the callback stays set.
        if(www.error == null)
        {
            if (callBack != null) {
                callBack(www.text);
                callBack = null;
            } else {
                CallKernelData(www.text);
            }
        }
    }

    void CallKernelData(string data) 
    {
    }
}
