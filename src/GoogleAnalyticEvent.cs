/*
 * Builds an analytics event URL from positional category, action, label and value arguments and
 * sends it as a GET request on the instance's coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
    
public class GoogleAnalyticEvent : MonoBehaviour 
{
    public static GoogleAnalyticEvent instance;

    void Awake()
    {
        instance = this;
    }

    public static void SendEvent(params object[] args) 
    {
        string ec = string.Empty;
        string ea = string.Empty;
        string el = string.Empty;
        int ev = 0;

        if (args.Length > 0) ec = (string)args[0];
        if (args.Length > 1) ea = (string)args[1];
        if (args.Length > 2) el = (string)args[2];
        // Arguments beyond the fourth are ignored, and the fourth must be a boxed int.
        if (args.Length > 3) ev = (int)args[3];

        string _cid = Login.login;
        if (_cid == null || _cid == string.Empty) 
            _cid = "user" + UnityEngine.Random.Range (1, 1000000);

        if (ec == string.Empty) ec = "_";
        if (ea == string.Empty) ea = "_";
        if (el == string.Empty) el = "_";

        string _ec = WWW.EscapeURL(ec);
        string _ea = WWW.EscapeURL(ea);
        string _el = WWW.EscapeURL(el);
        
        string path = "https://www.google-analytics.com/collect?v=1&tid=UA-XXXXXXXX-X&cid={0}&t=event&ec={1}&ea={2}&el={3}&ev={4}";
        path = string.Format(path, _cid, _ec, _ea, _el, ev);
        
        // instance is assigned in Awake, so this call needs the component to be awake; the
        // response is never read.
        instance.StartCoroutine(instance.Send(path));
    }

    public IEnumerator Send(string path)
    {
        WWW www = new WWW (path);
        yield return www;
    }
}
