/*
 * Input-field widget that runs in edit mode too. Update compares inspector fields with shadow
 * copies and pushes changes: the placeholder goes to label 0 (localized if flagged), m_Text goes
 * to the InputField, and disabled sets interactable. User typing arrives through InputFieldChange.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Caltevex
{
	[ExecuteInEditMode]
    public class UIInputField : UIComponent
    {

		#region Inspector

        public string m_Text;
        string _text;
        public string m_TextPlaceholder;
        string _textPlaceholder;
        public bool localizing;
        bool _localizing;
        bool _disabled;
        /// <summary>
        /// Holds the placeholder text as last shown on the label.
        /// </summary>
        public string m_TextLocalized;

		public string text
		{
            get {return m_Text;}
			set {m_Text = value;}
		}

		public string textPlaceholder
		{
			get {return m_TextPlaceholder;}
			set {m_TextPlaceholder = value;}
		}

		#endregion

        void Awake()
        {
            Init();
        }

        void Redraw()
		{			
			_text = this.m_Text;
			_localizing = this.localizing;
			m_TextLocalized = SetText(m_Text, localizing);
		}

		void Update()
		{
			if (_disabled != this.disabled)
			{
				_disabled = this.disabled;
				skin.GetComponent<InputField>().interactable = !disabled;
			}
			if (_text != this.m_Text || _localizing != this.localizing || _textPlaceholder != this.m_TextPlaceholder)
			{
				_text = this.m_Text;
				_localizing = this.localizing;
                _textPlaceholder = this.m_TextPlaceholder;
                // The label shows the placeholder, not m_Text.
                m_TextLocalized = SetText(m_TextPlaceholder, localizing);
				SetInputField(m_Text);
			}			
		}

		public void SetText(string text)
		{			
			if (m_Text == text) return;
			m_Text = text;			
			// Updating the shadow copy keeps Update from pushing the same text again.
			_text = m_Text;
			SetInputField(m_Text);
		}

		void InputFieldChange(string text)
		{
			if (m_Text == text) return;
			m_Text = text;
			// Syncing the shadow copy stops Update from writing the typed text back into the
			// field.
			_text = m_Text;
			// Only real changes raise InputFieldChanged; an equal text returns early.
			EventDispatcher.SendEvent(EventName.InputFieldChanged, this);
		}
    }
}
