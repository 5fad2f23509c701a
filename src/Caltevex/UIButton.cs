/*
 * Button built on UIComponent that also runs in the editor and pushes inspector edits to its
 * visuals. Update compares the disabled flag, the text with its localizing flag, and the icon
 * against private cached copies. It touches Button.interactable, SetText or SetIcon only when one
 * of them differs, and refreshes the cache at the same time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Caltevex {
	[ExecuteInEditMode]
	public class UIButton : UIComponent
	{
		public static int id = 0;

		public string text { get { return m_Text; } set { m_Text = value; } }
		public string m_Text;
		public Button skin_button;
		public Sprite icon;
		public bool localizing;
		public string m_TextLocalized;

		private string _text;
		private Sprite _icon;
		private bool _localizing;
		/// <summary>
		/// Starts false, so a button that is disabled from the start is made non-interactable on
		/// its first Update.
		/// </summary>
		bool _disabled = false;
		private void Awake()
		{
			Init();
		}
		
		private void Redraw()
		{
			_text = m_Text;
			_localizing = localizing;
			m_TextLocalized = SetText( m_Text, localizing );
			_icon = icon;
			SetIcon( icon );
		}

		private void Update()
		{
			if( _disabled != disabled )
			{
				_disabled = disabled;
				skin.GetComponent<Button>().interactable = !disabled;
			}
			// A change to either the text or the localizing flag re-runs SetText, and the
			// localized result is stored in m_TextLocalized.
			if( _text != m_Text || _localizing != localizing )
			{
				_text = m_Text;
				_localizing = localizing;
				m_TextLocalized = SetText( m_Text, localizing );
			}
			if( _icon != icon )
			{
				_icon = icon;
				SetIcon( icon );
			}
		}
	}
}
