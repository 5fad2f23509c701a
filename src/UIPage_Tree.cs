/*
 * Shows a graph image for parsed data. When the window finishes opening, GetTree wraps the stored
 * graph text in an undirected-graph header and footer and sends it as a request to the tree agent.
 * JobResult takes the matching result, decodes it from base64 and loads it as a texture into the
 * image. GetTree reads dataParsing, which Show sets from args[2]. Close asks the root to hide this
 * page by name, and the window's hide-end callback destroys it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Caltevex;

public class UIPage_Tree : MonoBehaviour
{
    public Image image;
    private UIWindow window;
    private DC_Parsing dataParsing;
    
    private void Awake()
    {
        window = transform.GetComponentInChildren<UIWindow>();
        // The request is sent from the window's show-end callback, not from Show itself.
        window.callShowEnd = GetTree;
        window.callHideEnd = Remove;

        // Every job result arrives here; JobResult keeps only those from the tree agent.
        EventDispatcher.Add(EventName.JobResult, JobResult);
    }

    private void Show(object[] args)
    {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        
        window.IsOpen(true, args);

        // args[2] must be a DC_Parsing, or the cast throws.
        dataParsing = (DC_Parsing) args[2];
    }

    private void Hide(object[] args)
    {
        window.IsOpen(false, args);
    }

    private void Remove()
    {
        Destroy(gameObject);
    }

    public void Close()
    {
        EventDispatcher.SendEvent(EventName.WindowHide, new object[] { name });
    }

    private void GetTree()
    {
        EventDispatcher.SendEvent(EventName.LoadingShow);

        const string header = "graph graphname {";

        string body = dataParsing.digraph;

        const string footer = "}";

        // For example, a body of "a -- b;" gives "graph graphname {a -- b;}".
        string data = header + body + footer;

        EventDispatcher.SendEvent(EventName.Request, Agent.TREE, Method.GET_PNG_FROM_DOT, data);
    }

    private void JobResult(object[] args)
    {
        var job = (DC_Job) args[0];

        // Results from other agents return early, so other pages can listen to the same event.
        if (job.method.agentName != Agent.TREE) return;

        EventDispatcher.SendEvent(EventName.LoadingHide);

        string data = Lib.DecodeJsonString(job.result);

        var bin = new byte[0];

        // If the text is not valid base64, the error is logged and shown, and the image keeps its
        // old sprite.
        try
        {
            bin = Convert.FromBase64String(data);
        }
        catch (Exception e)
        {
            DebugLog.Write(DebugLogType.Error, e.Message);

            EventDispatcher.SendEvent(EventName.LoadingErrorShow, e.Message);

            return;
        }

        // The 2x2 size is only an initial size, because LoadImage resizes the texture to the
        // decoded image.
        var newTex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        newTex.LoadImage(bin);

        // The sprite covers the whole texture with a centre pivot, and SetNativeSize then sets the
        // image to the sprite's pixel size.
        Sprite newSprite = Sprite.Create(newTex, new Rect(0, 0, newTex.width, newTex.height), new Vector2(0.5f, 0.5f));
        image.sprite = newSprite;
        
        image.SetNativeSize();
    }
}
