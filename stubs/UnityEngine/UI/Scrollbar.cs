// Stand-in of Unity's Scrollbar: value and size kept within 0..1 (value snapped to numberOfSteps); a change fires onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		float m_Value;

		[SerializeField]
		float m_Size = 0.2f;

		[SerializeField]
		int m_NumberOfSteps = 0;

		[SerializeField]
		ScrollEvent m_OnValueChanged = new ScrollEvent();

		public float value
		{
			get
			{
				if (m_NumberOfSteps > 1)
				{
					return (float)Math.Round(m_Value * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
				}
				return m_Value;
			}
			set
			{
				float newValue = Math.Max(0f, Math.Min(1f, value));
				if (m_Value == newValue)
				{
					return;
				}
				m_Value = newValue;
				m_OnValueChanged.Invoke(this.value);
			}
		}

		public float size
		{
			get { return m_Size; }
			set { m_Size = Math.Max(0f, Math.Min(1f, value)); }
		}

		public int numberOfSteps
		{
			get { return m_NumberOfSteps; }
			set { m_NumberOfSteps = value; }
		}

		public ScrollEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}
	}
}
