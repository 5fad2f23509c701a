// Stand-in of Unity's Text component: holds its text and font size; its preferred size is a plain estimate.
using System;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField]
		string m_Text = "";

		[SerializeField]
		int m_FontSize = 14;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		// Estimate: a letter is half the font size wide, a line 1.2 font sizes high; rich-text tags take no room.
		public virtual float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in PlainText().Split('\n'))
				{
					longest = Math.Max(longest, line.Length);
				}
				return longest * m_FontSize * 0.5f;
			}
		}

		// Lines wrap at the width of the object's rect, when it has one.
		public virtual float preferredHeight
		{
			get
			{
				float width = rectTransform != null ? rectTransform.rect.width : 0f;
				int lines = 0;
				foreach (string line in PlainText().Split('\n'))
				{
					float lineWidth = line.Length * m_FontSize * 0.5f;
					lines += width > 0f && lineWidth > width ? (int)Math.Ceiling(lineWidth / width) : 1;
				}
				return lines * m_FontSize * 1.2f;
			}
		}

		string PlainText()
		{
			System.Text.StringBuilder plain = new System.Text.StringBuilder();
			bool inTag = false;
			foreach (char ch in m_Text)
			{
				if (ch == '<')
				{
					inTag = true;
				}
				else if (ch == '>' && inTag)
				{
					inTag = false;
				}
				else if (!inTag)
				{
					plain.Append(ch);
				}
			}
			return plain.ToString();
		}
	}
}
