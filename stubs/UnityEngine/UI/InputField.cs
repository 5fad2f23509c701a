// Stand-in of Unity's InputField: holds text, caret and focus; setting text fires onValueChanged, losing focus fires onEndEdit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		public enum ContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		Text m_TextComponent;

		[SerializeField]
		ContentType m_ContentType = ContentType.Standard;

		[SerializeField]
		string m_Text = "";

		[SerializeField]
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		[SerializeField]
		SubmitEvent m_OnEndEdit = new SubmitEvent();

		bool m_AllowInput;
		int m_CaretPosition;
		int m_CaretSelectPosition;

		public Text textComponent
		{
			get { return m_TextComponent; }
			set { m_TextComponent = value; }
		}

		// Password and Pin show one '*' per letter in the text component.
		public ContentType contentType
		{
			get { return m_ContentType; }
			set
			{
				m_ContentType = value;
				ForceLabelUpdate();
			}
		}

		public string text
		{
			get { return m_Text; }
			set
			{
				string newText = value ?? "";
				if (m_Text == newText)
				{
					return;
				}
				m_Text = newText;
				m_CaretPosition = Math.Min(m_CaretPosition, m_Text.Length);
				m_CaretSelectPosition = Math.Min(m_CaretSelectPosition, m_Text.Length);
				m_OnValueChanged.Invoke(m_Text);
				ForceLabelUpdate();
			}
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		// The Unity 5.x name of onValueChanged: the same event.
		public OnChangeEvent onValueChange
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		public bool isFocused
		{
			get { return m_AllowInput; }
		}

		public int caretPosition
		{
			get { return m_CaretSelectPosition; }
			set
			{
				selectionAnchorPosition = value;
				selectionFocusPosition = value;
			}
		}

		public int selectionAnchorPosition
		{
			get { return m_CaretPosition; }
			set { m_CaretPosition = Math.Max(0, Math.Min(m_Text.Length, value)); }
		}

		public int selectionFocusPosition
		{
			get { return m_CaretSelectPosition; }
			set { m_CaretSelectPosition = Math.Max(0, Math.Min(m_Text.Length, value)); }
		}

		// Gives the field the focus, with the caret at the end of the text.
		public void ActivateInputField()
		{
			if (m_AllowInput || !IsActive() || !IsInteractable())
			{
				return;
			}
			m_AllowInput = true;
			MoveTextEnd(false);
		}

		// Takes the focus away and fires onEndEdit with the text.
		public void DeactivateInputField()
		{
			if (!m_AllowInput)
			{
				return;
			}
			m_AllowInput = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public void MoveTextEnd(bool shift)
		{
			if (shift)
			{
				selectionFocusPosition = m_Text.Length;
			}
			else
			{
				caretPosition = m_Text.Length;
			}
		}

		// Shows the text (or its mask) in the text component.
		public void ForceLabelUpdate()
		{
			if (m_TextComponent == null)
			{
				return;
			}
			bool masked = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
			m_TextComponent.text = masked ? new string('*', m_Text.Length) : m_Text;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			ActivateInputField();
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}
	}
}
