/*
 * Login notice modal: Show unescapes the text and collapses runs of spaces. When the text has a
 * third ':'-separated part, its ','-separated pieces become option buttons, and picking one sends
 * its text as SetRegisterLogin and closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class UIModal_Login : MonoBehaviour {

    public Caltevex.UILabel       labelText;
    public List<Caltevex.UIButton>   buttons;

    Caltevex.UIWindow window;

    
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
        // Two or more spaces become one, e.g. "a   b" becomes "a b".
        Regex regex = new Regex("[ ]{2,}", options);
        content = regex.Replace(content, " ");
        
        string[] buf = Caltevex.Lib.ParseStr(content, ":");

        // Only the part after the second delimiter becomes options; buttons needs at least as many
        // entries as pieces, and buttons beyond them keep their earlier state.
        if (buf.Length > 2) {
            buf = Caltevex.Lib.ParseStr(buf[2], ",");
            for (int i = 0; i < buf.Length; i++) {
                buttons[i].gameObject.SetActive(true);
                // Spaces, periods and newlines are stripped, e.g. " name." becomes "name".
                buttons[i].text = buf[i].Replace(" ", string.Empty).Replace(".", string.Empty).Replace("\n", string.Empty);
            }
        }
        else {
            for (int i = 0; i < buttons.Count; i++) {
                buttons[i].gameObject.SetActive(false);
            }
        }

        // The label shows the whole text, options included.
        labelText.text = content;

        EventDispatcher.SendEvent(EventName.SoundPlay, "PopupAlert");
    }

    public void Hide(object[] args) {
        window.IsOpen(false, args);
    }

    private void Remove() {
        Destroy(gameObject);
    }

    #region Buttons
    public void Close() {
        Hide(null);
    }

    public void SelectButton(Caltevex.UIButton btn) {
        EventDispatcher.SendEvent(EventName.SetRegisterLogin, btn.text);
        Close();
    }
    #endregion
}
