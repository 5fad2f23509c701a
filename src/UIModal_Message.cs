/*
 * Message modal: Show unescapes args[2], collapses runs of spaces and shows the result. An
 * optional Action in args[3] runs on every Hide, and the window's hide-end callback destroys the
 * object.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class UIModal_Message : MonoBehaviour {

    public Caltevex.UILabel labelText;

    Caltevex.UIWindow window;
    Action hide_callback;

    
    void Awake() {
        window = transform.GetComponentInChildren<Caltevex.UIWindow>();
        window.callHideEnd = Remove;
    }

    public void Show(object[] args) {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        window.IsOpen(true, args);

        string content = (string)args[2];
        content = Uri.UnescapeDataString(content);
        RegexOptions options = RegexOptions.None;
        Regex regex = new Regex("[ ]{2,}", options);
        content = regex.Replace(content, " ");

        // The callback is taken only when args has exactly four entries and that entry is
        // non-null; otherwise any earlier callback stays.
        if (args.Length == 4 && ((Action)args[3]) != null) {
            hide_callback = (Action)args[3];
        }

        labelText.text = content;

        EventDispatcher.SendEvent(EventName.SoundPlay, "PopupAlert");
    }

    public void Hide(object[] args) {
        window.IsOpen(false, args);
        // Runs right after the close starts, not after the hide animation ends.
        if (hide_callback != null) {
            hide_callback();
        }
    }

    private void Remove() {
        Destroy(gameObject);
    }


    #region Buttons
    public void Close() {
        Hide(null);
    }
    #endregion
}
