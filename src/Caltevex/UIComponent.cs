/*
 * Base for skinned UI widgets. Init takes a child UISkin: in play mode one is created from a
 * UIDynamicSkin prefab, otherwise the existing child is used. Init then caches the skin's Toggle
 * and InputField and takes over the entries of any EventTrigger on the object. The skin forwards
 * pointer and input events up by SendMessage to the On*, EndEdit and OnValueChange methods here,
 * which run the matching saved entries. Several setters retry Init when the skin or their cached
 * control is missing.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Caltevex
{
	public class UIComponent : MonoBehaviour
	{								
		public bool disabled;
		public string value;
		/// <summary>
		/// Entries taken from the object's EventTrigger in Init and held by reference; null when
		/// there was no EventTrigger, which turns CallEntry into a no-op.
		/// </summary>
		private List<EventTrigger.Entry> triggers;
		private Toggle toggle;
		private InputField inputField;

		[HideInInspector]public UISkin skin;
		/// <summary>
		/// When true, OnDown skips PointerDown entries.
		/// </summary>
		[HideInInspector]public bool editable;

		public void Init()
		{			
			UIDynamicSkin dynamicSkin = GetComponent<UIDynamicSkin>();
			if(dynamicSkin != null && dynamicSkin.skin != null)
			{
				// In play mode the skin is rebuilt as a child from the dynamic skin's prefab and
				// zeroed to this rect; outside play mode the child skin already present is used.
				if (Application.isPlaying == true)
				{
					Lib.RemoveObjects (transform);
					skin = Lib.AddObject<UISkin> (dynamicSkin.skin, transform);
					Lib.RectTransformZero (skin.gameObject);
				}
				else skin = GetComponentInChildren<UISkin>();
			}
			else
			{
				skin = GetComponentInChildren<UISkin>();
			}
			EventTrigger trigger = GetComponent<EventTrigger>();
			if(trigger != null)
			{				
				triggers = trigger.triggers;
				// With the EventTrigger removed in play mode, its entries fire only through
				// CallEntry, driven by events the skin forwards.
				if(Application.isPlaying == true) Destroy(trigger);
			}
			if(skin != null) 
			{
				toggle = skin.GetComponent<Toggle>();
				inputField = skin.GetComponent<InputField>();
			}
		}

		public void SetCheckmark(bool check)
		{
			// Init is retried once; if there is still no Toggle, nothing happens.
			if(toggle == null || skin == null) Init();
			if(toggle == null || skin == null) return;
			toggle.isOn = check;
		}

		public void SetIcon(Sprite icon, int iconIndex = 0)
		{
			if (skin == null || skin.icons.Count <= iconIndex) return;
			skin.icons[iconIndex].sprite = icon;
		}

		public Image GetDefaultIcon() {
			if (skin == null || skin.icons.Count < 1)
				return null;
			return skin.icons [0];
		}

		public string SetText(string text, bool localizing, int labelIndex = 0)
		{
            if (skin == null) Init();
			// With no skin, or an index past the label list, the text comes back unlocalized and
			// unshown, e.g. labelIndex 1 with only one label.
			if (skin == null || skin.labels.Count <= labelIndex) return text;
            if (localizing == true) text = LocalizeText(text, 0);
            skin.labels[labelIndex].text = text;
			return text;
		}

        public void SetInputField(string text)
        {
            if (inputField == null || skin == null) Init();
            if (inputField == null || skin == null || text == null) return;
            inputField.text = text;
        }		

		string LocalizeText(string text, int labelIndex = 0)
		{
			if (skin == null) skin = GetComponentInChildren<UISkin>();
			if (skin == null)
			{
				DebugLog.Write(DebugLogType.Error, "Не назначен скин");
				return text;
			}
            return Localization.GetString(text);
		}

		public void OnEnter()
		{
			CallEntry(EventTriggerType.PointerEnter);
		}

		public void OnUp()
		{
			CallEntry(EventTriggerType.PointerUp);
		}

		public void OnDown()
		{
			if (editable) return;
			CallEntry(EventTriggerType.PointerDown);
		}

		public void OnClick()
		{
			if (disabled) return;
			// Sends the negation of the toggle's current isOn as ToggleChange to this object's
			// components; no receiver is required.
			if (toggle != null) SendMessage("ToggleChange", !toggle.isOn, SendMessageOptions.DontRequireReceiver);			
			EventDispatcher.SendEvent(EventName.SoundPlay, "Click");
			CallEntry(EventTriggerType.PointerClick);
		}

		void CallEntry(EventTriggerType type)
		{	
			if (this.triggers == null) return;
			foreach (EventTrigger.Entry item in triggers)
			{
				if (item.eventID == type)
				{
					// Callbacks get null event data, so handlers must not read it.
					item.callback.Invoke(null);
				}
			}
		}

		void OnValueChange()
		{			
			// Reached from UISkin.OnValueChange; on a UIInputField this lands in InputFieldChange.
			SendMessage("InputFieldChange", inputField.text, SendMessageOptions.DontRequireReceiver);
		}

		void EndEdit()
		{
			CallEntry(EventTriggerType.Submit);
		}

		public void ActivateInputField()
		{			
			inputField.ActivateInputField();
			inputField.Select();
		}
	}
}
