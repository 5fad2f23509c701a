/*
 * Editor modal for synth pauses: Show takes DC_SynthData from args[2] for the label and fills one
 * input per SynthPause from SynthMain. UpdatePauses writes edited values back and stores them in
 * PlayerPrefs. TextPause events redraw the label while the modal is open, and the static showed
 * flag tracks whether one is shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIModal_Pauses : MonoBehaviour {

    public static bool showed;

    public Caltevex.UILabel labelText;
    public List<Caltevex.UIInputField> labelPauses;

    public Caltevex.UIInputField labelVolume;

    List<SynthPause> pauses;

    Caltevex.UIWindow window;

    
    void Awake() {
        window = transform.GetComponentInChildren<Caltevex.UIWindow>();
        window.callHideEnd = Remove;

        // Subscribed for the object's lifetime, so the label follows later text changes.
        EventDispatcher.Add(EventName.TextPause, TextPause);
    }

    public void Show(object[] args) {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        window.IsOpen(true, args);

        DC_SynthData data = (DC_SynthData)args[2];
        SetData(data);

        pauses = FindObjectOfType<SynthMain>().pauses;

        // labelPauses is matched by index and needs at least pauses.Count fields.
        for (int i = 0; i < pauses.Count; i++) {
            labelPauses[i].text = pauses[i].time.ToString();
        }

        EventDispatcher.SendEvent(EventName.SoundPlay, "PopupAlert");

        showed = true;
    }

    public void Hide(object[] args) {
        showed = false;

        window.IsOpen(false, args);
    }

    private void Remove() {
        Destroy(gameObject);
    }

    #region Buttons
    public void Close() {
        Hide(null);
    }
    #endregion

    private void TextPause(object[] args) {
        DC_SynthData data = (DC_SynthData)args[0];
        SetData(data);
    }

    private void SetData(DC_SynthData data) {
        labelText.text =
            "Text: " + data.textNoTags + "\n" +
            "Subject: " + data.subject + "\n" +
            "Text-Pause: " + data.textPauseView + "\n" +
            "Text-Volume: " + data.textVolume;
    }

    public void UpdatePauses() {
        for (int i = 0; i < pauses.Count; i++) {
            try {
                SynthPause synPause = pauses[i];
                // A field that is not a valid Int32, e.g. "abc" or a number too large, lands in
                // the catch and is reset to the stored time.
                int value = Convert.ToInt32(labelPauses[i].text);
                synPause.time = value;

                //save
                PlayerPrefs.SetInt("pause_" + synPause.id, synPause.time);
            }
            catch (Exception) {
                labelPauses[i].text = pauses[i].time.ToString();
            }
        }

        // Written to disk once, after the whole loop.
        PlayerPrefs.Save();
    }
}
