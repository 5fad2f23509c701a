/*
 * Log window that shows the entries of the scene's Log component as one text block, opened and
 * closed through dispatcher events and destroyed once its hide animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Caltevex;

public class UILog : MonoBehaviour
{
    public Text      labelList;
    private UIWindow window;
    public int maxLength=3000;

    void Awake()
    {
        window = transform.GetComponentInChildren<UIWindow>();
        // The GameObject is destroyed only after the window finishes hiding, not when Hide is
        // called.
        window.callHideEnd = Remove;
        EventDispatcher.Add(EventName.LogWindowShow, Show);
        EventDispatcher.Add(EventName.LogWindowHide, Hide);
        EventDispatcher.Add(EventName.LogAdded, LogAdded);
    }

    private void Show(params object[] args)
    {
        // A zero offset and a zero size delta place the panel exactly on its anchors.
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        window.IsOpen(true, args);
    }

    private void Hide(params object[] args)
    {
        window.IsOpen(false, args);
    }

    private void Remove()
    {
        Destroy(gameObject);
    }

    private void LogAdded()
    {
        var text = string.Empty;
        var list = FindObjectOfType<Log>().logs;
        foreach (var log in list)
        {
            text += log.log + "\n\n";
        }
        // Keeps only the newest characters: with maxLength 3000, a 3500-character text drops its
        // first 500.
        if (text.Length > maxLength) text = text.Substring(text.Length - maxLength);
        labelList.text = text;
    }

    public void Close()
    {
        EventDispatcher.SendEvent(EventName.LogWindowHide);
        EventDispatcher.SendEvent(EventName.SoundPlay, "Click");
    }

    public void SelectLevel(int level)
    {
        
    }
}
