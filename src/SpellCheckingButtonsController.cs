/*
 * Builds and lays out the row of correction buttons for one word. InitButtons clears old children,
 * then clones button_sample once per suggestion in the given node plus a final button with a fixed
 * label, and spreads them across equal-width slots. Clicks return to SpellCheckCore through
 * CorrectButtonClick, and inited tells SpellCheckCore whether a row is present.
 */
using Caltevex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpellCheckingButtonsController : MonoBehaviour
{
    public SpellCheckCore spell_core;
    public Caltevex.UIButton button_sample;
    public bool inited;

    private SpellCheckServerWords words_data;
    private SpellCheckNode current_node;
    private List<Caltevex.UIButton> current_buttons;
    private bool _is_buttons_have;

    public void InitButtons(SpellCheckNode words_data)
    {
        if (transform.childCount > 0)
        {
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
        }

        current_node = words_data;
        AddButtons();
    }

    void AddButtons()
    {
        inited = true;
        current_buttons = new List<Caltevex.UIButton>();
        // The sample is switched on only while cloning so the copies start active, then switched
        // off again.
        button_sample.gameObject.SetActive(true);
        Caltevex.UIButton button = null;
        foreach (SpellCheckServerWordNode correction_node in current_node.values)
        {
            button = Lib.AddObject<Caltevex.UIButton>(button_sample, transform);
            button.text = correction_node.word;
            current_buttons.Add(button);
        }
        // The last button carries the fixed label that SelectCorrectionWord treats as keeping the
        // typed word.
        button = Lib.AddObject<Caltevex.UIButton>(button_sample, transform);
        button.text = "Оставить свой вариант";
        current_buttons.Add(button);
        button_sample.gameObject.SetActive(false);
        ResizeButtons();
        _is_buttons_have = true;
    }

    public void Purge()
    {
        inited = false;
        if (transform.childCount > 0)
        {
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
        }
        current_buttons = new List<Caltevex.UIButton>();
    }


    /// <summary>
    /// Passes the clicked label, either a suggestion or the fixed label, to SelectCorrectionWord.
    /// </summary>
    public void CorrectButtonClick(Text text)
    {
        spell_core.SelectCorrectionWord(text.text);
    }

    /// <summary>
    /// Divides this panel's width into values.Count + 1 equal slots, one per suggestion plus the
    /// fixed button; with a 600-wide panel and two suggestions, each button is 200 wide and sits at
    /// x 0, 200 and 400.
    /// </summary>
    private void ResizeButtons()
    {
        int counter = 0;
        foreach (Caltevex.UIButton button in current_buttons)
        {
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().rect.width / (current_node.values.Count + 1), button.GetComponent<RectTransform>().sizeDelta.y);
            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().rect.width / (current_node.values.Count + 1) * counter, button.GetComponent<RectTransform>().anchoredPosition.y);
            counter += 1;
        }
    }

    /// <summary>
    /// Lays the buttons out again when the panel is resized, but only once a row exists.
    /// </summary>
    private void OnRectTransformDimensionsChange()
    {
        if (!_is_buttons_have || current_buttons == null || current_buttons.Count == 0)
        {

            return;
        }
        ResizeButtons();
    }
}
