/*
 * Relays Unity EventSystem pointer and selection events to assignable Action fields, each invoked
 * only when it is set. With is_toggle_button on, pointer-up flips a private toggled flag instead
 * of firing OnMouseUp. ChangeToggleValue then applies the matching CanvasGroup alpha, shows or
 * hides the check mark, and fires OnToggledOn or OnToggledOff. Start applies the initial state
 * once, so a toggle callback assigned before Start fires then.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomEventTrigger : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IPointerDownHandler, IPointerUpHandler
{
    public Action OnSelectMethod;
    public Action OnDeselectMethod;
    public Action OnRollOverMethod;
    public Action OnRollOutMethod;
    public Action OnClick;
    public Action OnToggledOn;
    public Action OnToggledOff;
    public Action OnMouseUp;
    public Action OnMouseDown;
	
	public bool is_toggle_button;
    public GameObject check_mark;
	private bool _toggled;
	
	/// <summary>
	/// If left unassigned, Start falls back to this object's own CanvasGroup, but only in toggle
	/// mode.
	/// </summary>
	public CanvasGroup canvas;
	public float toggle_off_alpha;
	public float toggle_on_alpha;

    /// <summary>
    /// The setter changes only the flag. Alpha, check mark and callbacks follow at the next
    /// ChangeToggleValue call.
    /// </summary>
    public bool toggled { get { return _toggled; } set { _toggled = value; } }
	
	void Start()
	{
		if (is_toggle_button) 
		{
			if (canvas == null)
			{
				canvas = GetComponent<CanvasGroup>();
			}
			
			// In toggle mode check_mark must be assigned, because ChangeToggleValue uses it
			// without a check.
			ChangeToggleValue();
		}
	}

	void Update()
	{
	}
	

    public void OnSelect(BaseEventData data)
    {
        if (OnSelectMethod != null)
            OnSelectMethod();
    }

    public void OnDeselect(BaseEventData data)
    {
        if (OnDeselectMethod != null)
        {
            OnDeselectMethod();

			// Reapplies the current toggle state without flipping it, and fires its toggle
			// callback again. This happens only when OnDeselectMethod is set.
			ChangeToggleValue();
        }
    }

    public void OnPointerClick(PointerEventData data)
    {
        if (OnClick != null)
        {
            OnClick();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (OnRollOverMethod != null)
            OnRollOverMethod();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (OnRollOutMethod != null)
            OnRollOutMethod();
    }
	
	
	public void OnPointerUp(PointerEventData eventData)
	{
        if (is_toggle_button)
        {
            // In toggle mode OnMouseUp is never invoked. The flip is applied at once.
            _toggled = !_toggled;
            ChangeToggleValue();
        }
        else
        {
            if (OnMouseUp != null)
                OnMouseUp();
        }
	}
	
	public void OnPointerDown(PointerEventData eventData)
	{
        if (OnMouseDown != null)
            OnMouseDown();
	}

	/// <summary>
	/// Fires the on or off callback on every call, even when the state has not changed since the
	/// last call.
	/// </summary>
	private void ChangeToggleValue()
	{
        if (is_toggle_button)
		{
            if (_toggled)
            {
                canvas.alpha = toggle_on_alpha;

               check_mark.SetActive(true);

               if (OnToggledOn != null)
               {
                   OnToggledOn();
               }
            }
            else
            {
                canvas.alpha = toggle_off_alpha;

               check_mark.SetActive(false);

               if (OnToggledOff != null)
               {
                   OnToggledOff();
               }
            }
		}
	}
}
