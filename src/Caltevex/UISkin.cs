/*
 * Visual part of a widget. It forwards pointer events, value changes and edit ends by SendMessage
 * to its parent's UIComponent methods. It holds the icon Image and label Text lists that
 * UIComponent indexes. DontRequireReceiver lets a parent lack any handler, but a parent transform
 * must exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Caltevex
{
	public class UISkin : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, ISelectHandler, IPointerDownHandler, IPointerUpHandler
	{
		public List<Image> icons;
		public List<Text> labels;
		Animator animator;
        InputField inputField;
        bool coretCorrected;

		void Awake()
		{
            inputField = GetComponent<InputField>();
		}

		void Start()
		{
			
		}

		public void OnPointerEnter(PointerEventData eventData)
		{			
			transform.parent.SendMessage("OnEnter", SendMessageOptions.DontRequireReceiver);
		}

		public void OnPointerUp(PointerEventData eventData)
		{			
			transform.parent.SendMessage("OnUp", SendMessageOptions.DontRequireReceiver);
		}

		public void OnPointerDown(PointerEventData eventData)
		{			
			transform.parent.SendMessage("OnDown", SendMessageOptions.DontRequireReceiver);
		}

		public void OnPointerClick(PointerEventData eventData)
		{			
			transform.parent.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

        /// <summary>
        /// Forwards to the parent's OnValueChange and EndEdit for the InputField on the skin.
        /// </summary>
        public void OnValueChange()
        {
            transform.parent.SendMessage("OnValueChange", SendMessageOptions.DontRequireReceiver);
        }

        public void EndEdit()
        {
            transform.parent.SendMessage("EndEdit", SendMessageOptions.DontRequireReceiver);
        }

        public void OnSelect(BaseEventData eventData)
        {            
        }
    }
}
