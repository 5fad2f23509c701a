/*
 * Label widget that runs in edit mode too. Update compares text, localizing and icon with shadow
 * copies and pushes changes to label 0 and icon 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Caltevex
{
	[ExecuteInEditMode]
    public class UILabel : UIComponent
    {
        #region Inspector

        public string m_Text;
        string _text, _time;
		public Sprite icon;
		Sprite _icon;
        public bool localizing;
        bool _localizing;
		public string m_TextLocalized;

		public string text
		{
            get {return m_Text;}
            set {
                // Null becomes empty so the label never receives null.
                if (value == null) value = string.Empty;
                m_Text = value;
            }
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
			_icon = icon;
			SetIcon(icon);
		}

		void Update()
		{			
			// The change check covers the localizing toggle as well, so flipping it re-renders the
			// same text.
			if (_text != this.m_Text || _localizing != this.localizing)
			{
				_text = this.m_Text;
				_localizing = this.localizing;
				m_TextLocalized = SetText(m_Text, localizing);
			}
			if(_icon != icon)
			{
				_icon = icon;
				SetIcon(icon);
			}
		}
    }
}
