/*
 * Modal confirm dialog: Show reads a URL-escaped message from args[2] and an Action from args[3].
 * Ok runs that Action before hiding, Close only hides, and the window's hide-end callback destroys
 * the object.
 */
using UnityEngine;
using System;

public class UIModal_Dialog : MonoBehaviour {

    public Caltevex.UILabel labelText;

    Caltevex.UIWindow window;
    Action callBack;

    
    void Awake() {
        window = transform.GetComponentInChildren<Caltevex.UIWindow>();
        window.callHideEnd = Remove;
    }

    public void Show(object[] args) {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        window.IsOpen(true, args);

        // args must hold at least four entries; args[3] may be null, in which case Ok just hides.
        string content = (string)args[2];
        content = Uri.UnescapeDataString(content);

        labelText.text = content;
        callBack = (Action)args[3];

        EventDispatcher.SendEvent(EventName.SoundPlay, "PopupAlert");
    }

    public void Hide(object[] args) {
        window.IsOpen(false, args);
    }

    private void Remove() {
        Destroy(gameObject);
    }


    #region Buttons
    public void Ok() {
        if (callBack != null) {
            callBack();
        }

        Hide(null);
    }

    public void Close() {
        Hide(null);
    }
    #endregion
}
