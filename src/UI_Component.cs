/*
 * Wraps a skinned UI control. It finds a UISkin child and hooks that skin's InputField and Toggle,
 * so the string value follows them; a toggle stores "TRUE" or "FALSE". It moves this object's
 * EventTrigger entries onto the skin. In play mode, each frame it shows or hides the skin by
 * visible, writes localized text to all labels and, for two-label skins, the localized value to
 * the second label. In edit mode it only fills the labels.
 */
using UnityEngine;
using Caltevex;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Component : MonoBehaviour
{
    /// <summary>
    /// text is a localization key; labels show Localization.GetString(text).
    /// </summary>
    [HideInInspector]
    public string text;

    /// <summary>
    /// value holds the input text or the toggle state. Its stored value is pushed into the field or
    /// toggle by SetEvents.
    /// </summary>
    public string value;

    /// <summary>
    /// This is raised only for changes that come from the InputField.
    /// </summary>
    public System.Action<string> onValueChanged;

    private UISkin skin;
    private InputField inputField;
    private Toggle toggle;
    private bool corretCorrected;
    /// <summary>
    /// visible is applied to the skin object every frame in Update.
    /// </summary>
    private bool visible = true;
    private bool selected = true;
    private bool disabled = true;

    public bool isVisible
    {
        get { return visible; }
        set { visible = value; }
    }

    public bool IsSelected
    {
        get { return selected; }
        set { selected = value; }
    }

    public bool IsDisabled
    {
        get { return disabled; }
        set { disabled = value; }
    }

    public Color textColor
    {
        get
        {
            // textColor reads and writes only the first label. With no skin or labels it reports
            // white and ignores writes.
            if (skin != null && skin.labels.Count > 0 && skin.labels[0] != null) return skin.labels[0].color;
            return Color.white;
        }
        set
        {
            if (skin != null && skin.labels.Count > 0 && skin.labels[0] != null) skin.labels[0].color = value;
        }
    }

    private void Awake()
    {
        // Skipped outside play mode and for objects with no parent. SetEvents expects a UISkin
        // child.
        if (!Application.isPlaying || transform.parent == null) return;

        skin = GetComponentInChildren<UISkin>();

        SetEvents();
    }

    private void SetEvents()
    {
        inputField = skin.GetComponentInChildren<InputField>();

        if (inputField != null)
        {
            inputField.onValueChange.AddListener(OnValueChange);
            inputField.onEndEdit.AddListener(OnEndEdit);
            // The field is filled after the listeners are added, so this assignment can fire
            // OnValueChange.
            inputField.text = value;
        }

        var trigger = GetComponent<EventTrigger>();
        if (trigger != null)
        {
            // Trigger entries are copied onto the skin's own EventTrigger. This object's trigger
            // is then destroyed, so the events run only on the skin.
            skin.GetComponent<EventTrigger>().triggers.AddRange(trigger.triggers);

            Destroy(GetComponent<EventTrigger>());
        }

        toggle = skin.GetComponentInChildren<Toggle>();

        if (toggle != null)
        {
            toggle.onValueChanged.AddListener(SetToggle);
            // Only the exact string "TRUE" starts the toggle on.
            toggle.isOn = value == "TRUE";
        }
    }

    private void OnValueChange(string text)
    {
        if (inputField != null)
        {
            value = text;

            if (onValueChanged != null)
            {
                onValueChanged(value);
            }
        }
    }

    /// <summary>
    /// value is taken from the final text before the skin receives the submit.
    /// </summary>
    private void OnEndEdit(string text)
    {
        value = text;

        // Нажимаем на [KP Enter]
        var ptrEvent = new PointerEventData(EventSystem.current);
        // The submit handler is run on the skin object, as if Enter had been pressed.
        ExecuteEvents.Execute(skin.gameObject, ptrEvent, ExecuteEvents.submitHandler);
    }

    public void Select()
    {
        if (inputField != null && !inputField.isFocused)
        {
            var eventSystem = EventSystem.current;
            var clickEvent = new PointerEventData(eventSystem);

            // A synthetic click focuses the field, and this object then becomes the EventSystem
            // selection. An already focused field is left alone.
            inputField.OnPointerClick(clickEvent);

            eventSystem.SetSelectedGameObject(gameObject, new BaseEventData(eventSystem));
        }
    }

    public void SetInputText(string text)
    {
        // Null text is ignored. value follows through the field's change listener.
        if (inputField != null && text != null)
        {
            inputField.text = text;
        }
    }

    public void SetText(string text)
    {
        this.text = text;

        if (skin != null && skin.labels != null && skin.labels.Count > 0)
        {
            // The first label is set at once, but Update rewrites every label from text each
            // frame.
            skin.labels[0].text = Localization.GetString(text);
            
            Fit();
        }
    }

    public void SetToggle(bool value)
    {
        if (toggle != null)
        {
            toggle.isOn = value;

            if (value)
            {
                // Values are stored as uppercase strings to match the check in SetEvents.
                this.value = "TRUE";
            }
            else
            {
                this.value = "FALSE";
            }
        }
    }

    public bool GetToggle()
    {
        if (toggle != null)
        {
            return toggle.isOn;
        }

        // Without a toggle the result is false.
        return false;
    }

    public string GetInputText()
    {
        return value;
    }

    private void Update()
    {
        if (Application.isPlaying)
        {
            // The skin is found lazily. Play mode then assumes it exists, but the edit-mode branch
            // returns when it is missing.
            if (skin == null) skin = GetComponentInChildren<UISkin>();

            // Условия видимости -----------------------
            skin.gameObject.SetActive(visible);

            // Вывод текста в компонент ----------------
            if (skin.labels.Count > 0 && skin.labels[0] != null)
            {
                string localeText = Localization.GetString(text);

                foreach (var label in skin.labels)
                {
                    label.text = localeText;

                    if (label.text == string.Empty && skin.labels.Count == 3)
                    {
                        DebugLog.Write(string.Empty);
                    }
                }

                Fit();
            }

            // The second label shows the localized value only when the skin has exactly two
            // labels.
            if (skin.labels.Count > 1 && skin.labels[1] != null && skin.labels.Count == 2)
            {
                skin.labels[1].text = Localization.GetString(value);
            }
        }
        else
        {
            if (skin == null) skin = GetComponentInChildren<UISkin>();

            if (skin == null || skin.labels == null) return;

            if (skin.labels.Count > 0 && skin.labels[0] != null)
            {
                string localeText = Localization.GetString(text);
                foreach (var label in skin.labels) label.text = localeText;
            }
        }
    }

    private void Fit()
    {
    }

    public int GetHeightText()
    {
        var rtTmp = skin.labels[0].GetComponent<RectTransform>();

        // This is the preferred height plus the bottom and top insets. For example, 40 + 5 - (-5)
        // gives 50.
        return (int) (skin.labels[0].preferredHeight + rtTmp.offsetMin.y - rtTmp.offsetMax.y);
    }

    public void SimulateClick()
    {
        var ptrEvent = new PointerEventData(EventSystem.current);
        // The click is sent to the skin object, where the moved trigger entries live.
        ExecuteEvents.Execute(skin.gameObject, ptrEvent, ExecuteEvents.pointerClickHandler);
    }

    public void DragStart()
    {

    }

    public void DragEnd()
    {

    }


    /// <summary>
    /// Вызывается для видимых или невидимых паролей
    /// </summary>
    public string CheckPass(string pass)
    {
        // While focused, the field switches to Password mode and shows the real pass. When
        // unfocused, the typed text becomes the returned pass, and the rendered mask is set as
        // plain text. Callers must keep the returned value, because the field then holds only mask
        // characters.
        if (inputField == null) return pass;

        if (inputField.isFocused && inputField.contentType != UnityEngine.UI.InputField.ContentType.Password)
        {
            inputField.contentType = UnityEngine.UI.InputField.ContentType.Password;
            inputField.text = pass;
        }
        if (!inputField.isFocused && inputField.contentType != UnityEngine.UI.InputField.ContentType.Standard)
        {
            pass = inputField.text;
            var mask = inputField.textComponent.text;

            inputField.contentType = UnityEngine.UI.InputField.ContentType.Standard;
            inputField.text = mask;
        }

        return pass;
    }
}
