// Stand-in of Unity's Dropdown: holds its options and chosen index; a change of value fires onValueChanged and shows the option in captionText.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public Sprite image;
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField]
		Text m_CaptionText;

		[SerializeField]
		List<OptionData> m_Options = new List<OptionData>();

		[SerializeField]
		int m_Value;

		[SerializeField]
		DropdownEvent m_OnValueChanged = new DropdownEvent();

		public Text captionText
		{
			get { return m_CaptionText; }
			set { m_CaptionText = value; }
		}

		public List<OptionData> options
		{
			get { return m_Options; }
			set { m_Options = value; }
		}

		// Kept within the options when there are any; with no options (none in the view) the index is held as given.
		public int value
		{
			get { return m_Value; }
			set
			{
				int newValue = m_Options.Count > 0 ? Math.Max(0, Math.Min(m_Options.Count - 1, value)) : value;
				if (m_Value == newValue)
				{
					return;
				}
				m_Value = newValue;
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public DropdownEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public void RefreshShownValue()
		{
			if (m_CaptionText != null && m_Value >= 0 && m_Value < m_Options.Count)
			{
				m_CaptionText.text = m_Options[m_Value].text;
			}
		}
	}
}
