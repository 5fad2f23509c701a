/*
 * A drop-down: a main button shows the chosen value, and a list panel holds buttons cloned from a
 * sample. Init fills the list and sets the initial label. ChooseDropValue copies a picked button's
 * text to the label, reports it through the callback and hides the list. MainButtonClick shows or
 * hides the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDropList : MonoBehaviour
{
    public Caltevex.UIButton default_button;
    public Transform container;
    public GameObject list;
    public Caltevex.UIButton drop_sample;

    private string default_value;


    public Action<string> default_change_callback;


    public void Init(List<string> drop_values, Action<string> callback, string default_value = "")
    {
        this.default_value = default_value;

        default_change_callback = callback;

        // The list and the sample are switched on for cloning and off again afterwards, so the
        // list starts hidden and the sample never shows.
        list.gameObject.SetActive(true);

        int i = 0;

        // With an empty default the first value is shown, so drop_values must then have an entry.
        // ResetToDefault still restores the empty default_value.
        if (default_value == string.Empty)
        {
            default_button.text = drop_values[0];
        }
        else
        {
            default_button.text = default_value;
        }

        drop_sample.gameObject.SetActive(true);

        foreach (string value in drop_values)
        {
            // Every Init appends a full set of buttons to container. Nothing here removes earlier
            // ones.
            Caltevex.UIButton button = Caltevex.Lib.AddObject<Caltevex.UIButton>(drop_sample, container);
            button.text = value;
            i++;
        }

        drop_sample.gameObject.SetActive(false);

        list.gameObject.SetActive(false);
    }


    public void ResetToDefault()
    {
        default_button.text = default_value;
    }
    
    public void ChooseDropValue(Caltevex.UIButton button)
    {
        default_button.text = button.text; 
        // The callback is invoked without a null check, so Init must have set it.
        default_change_callback(button.text);

        list.gameObject.SetActive(false);
    }

    public void MainButtonClick()
    {
        list.gameObject.SetActive(!list.gameObject.activeSelf);
    }
    
}
