/*
 * Checkbox built on UIComponent that keeps its label and check mark in step with inspector fields,
 * in the editor as well. Awake runs Init and then Redraw, so the visuals match the serialized
 * values at once. Update re-applies text or check mark only when a cached copy differs. Toggle
 * callbacks write both check and its cache, so Update does not apply the same state again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Caltevex {
	[ExecuteInEditMode]
	public class UICheckbox : UIComponent
	{
		public bool check;
		public int intID;
		private bool _check = false;

		/// <summary>
		/// The setter writes only the cache; the next Update finds it differs from m_Text, resets
		/// it and redraws from m_Text.
		/// </summary>
		public string text { get { return _text; } set { Debug.LogError(" set box text "+value ); _text = value; } }
		public string m_Text;
		private string _text;

		public bool localizing;
		private bool _localizing;
		public string m_TextLocalized;
		public GameObject onValueChanged;


		private void Awake()
		{
			Init();
			Redraw();
		}

		private void Redraw()
		{
			_text = m_Text;
			_localizing = localizing;
			m_TextLocalized = SetText( m_Text, localizing );
			_check = check;
			SetCheckmark( check );
		}

		private void Update()
		{
			if( _text != m_Text || _localizing != localizing )
			{
				_text = m_Text;
				_localizing = localizing;
				m_TextLocalized = SetText( m_Text, localizing );
			}
			if( _check != check )
			{
				_check = check;
				SetCheckmark( check );
			}
		}

		/// <summary>
		/// Setting _check too stops Update from calling SetCheckmark for a value the toggle already
		/// shows.
		/// </summary>
		private void ToggleChange( bool value ) {
			check = value;
			_check = check;
		}

		/// <summary>
		/// Reads the child Toggle's state and forwards the change to the onValueChanged object.
		/// DontRequireReceiver avoids an error when that object has no OnValueChange handler.
		/// </summary>
		private void OnValueChange() {
			check = GetComponentInChildren<Toggle>().isOn;
			_check = check;
			if( onValueChanged != null ) {
				onValueChanged.SendMessage( "OnValueChange", SendMessageOptions.DontRequireReceiver );
			}
		}
	}

}
