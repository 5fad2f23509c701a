/*
 * On FaderShow, adds a fader from the template under the window's parent at sibling index 0, drawn
 * behind its siblings. It binds the fader's Hide to the window's hide-begin callbacks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIFaderManager : MonoBehaviour
{
    public UIFader prefFader;
    public Caltevex.UIWindow window;

    void Awake()
    {
        EventDispatcher.Add(EventName.FaderShow, Show);
        EventDispatcher.Add(EventName.FaderHide, Hide);
    }

    void Show(object[] args)
    {		
        // args[0] must be a UIWindow, or the cast throws.
        window = (Caltevex.UIWindow)args[0];

        UIFader item = Caltevex.Lib.AddObject<UIFader>(prefFader, window.transform.parent, true);
        Caltevex.Lib.RectTransformZero(item.gameObject);
        item.window = window;
        item.transform.SetSiblingIndex(0);
        window.callHideBegin = item.Hide;
    }

    void Hide()
    {
    }
}
