/*
 * Root info page whose window, when opened with a non-empty name in the third argument, requests
 * that root by name from the agent; the reply text arrives later through CubeSetRootInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Caltevex;

public class UIPage_RootInfo : MonoBehaviour
{
    public Text labelInfo;
    private UIWindow window;

    void Awake()
    {
        labelInfo.text = string.Empty;
        window = transform.GetComponentInChildren<UIWindow>();
        window.callHideEnd = Remove;

        EventDispatcher.Add(EventName.CubeSetRootInfo, CubeSetRootInfo);
    }

    void Start()
    {
    }

    public void Show(params object[] args)
    {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        window.IsOpen(true, args);

        // Fewer than three arguments only opens the window without sending a request.
        if (args.Length > 2)
        {
            var name = (string)args[2];
            if (name == null || name == string.Empty) return;
            Cube.typeJob = "info";
            // Backslashes are escaped before quotes so the backslashes added for quotes are not
            // doubled; a"b becomes {"name":"a\"b"}.
            var escapedName = name.Replace("\\", "\\\\").Replace("\"", "\\\"");
            var sendDataString = "{\"name\":\"" + escapedName + "\"}";
            EventDispatcher.SendEvent(EventName.Request, Agent.KOLUCHI_NODE_JS_AGENT, "getRootByName", sendDataString);
        }
    }

    public void Hide(params object[] args)
    {
        window.IsOpen(false, args);
    }

    private void Remove()
    {
        Destroy(gameObject);
    }

    void CubeSetRootInfo(params object[] args)
    {
        labelInfo.text = (string)args[0];
    }
}
