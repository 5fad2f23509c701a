/*
 * A button that turns itself on when clicked and reports the selection, showing its state through
 * a CanvasGroup alpha. Clicks are ignored while it is on, so turning it off must come from a
 * ToggleOff call.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomToggleButton : MonoBehaviour, IPointerClickHandler
{
    public enum ToggleButtonState
    {
        ON = 0,
        OFF
    }

    public ToggleButtonState current_state = ToggleButtonState.OFF;

    public CanvasGroup toggle_image;

    public float toggle_off_alpha_amount;
    public float toggle_on_alpha_amount;


    public Action on_select_callback;


    public void ToggleOn()
    {
        ChangeState(ToggleButtonState.ON);
    }

    public void ToggleOff()
    {
        ChangeState(ToggleButtonState.OFF);
    }


    /// <summary>
    /// This is the only place where current_state and the alpha change together.
    /// </summary>
    private void ChangeState(ToggleButtonState state)
    {
        current_state = state;

        if (current_state == ToggleButtonState.OFF)
        {
            toggle_image.alpha = toggle_off_alpha_amount;
        }
        else
        {
            toggle_image.alpha = toggle_on_alpha_amount;
        }
    }

    void Awake()
    {
        // Shows the off alpha at wake, whatever current_state was set to.
        toggle_image.alpha = toggle_off_alpha_amount;
    }


    public void OnPointerClick(PointerEventData data)
    {
        if (current_state == ToggleButtonState.ON)
            return;

        // Without a callback, a click does not switch the button on.
        if (on_select_callback != null)
        {
            ToggleOn();
            on_select_callback();
        }
    }
}
