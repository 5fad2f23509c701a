/*
 * Listens for FaderShow with a UIWindow in args[0]. It spawns a fader from the deactivated
 * template under the window's grandparent and registers a hide-begin callback on the window that
 * hides the fader.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Caltevex
{
	public class UIFaderManager : MonoBehaviour 
	{		
		public UIFader prefFader;
		public UIWindow window;

		void Awake()
		{
			prefFader.gameObject.SetActive(false);
			EventDispatcher.Add(EventName.FaderShow, Show);
			EventDispatcher.Add(EventName.FaderHide, Hide);
		}

		void Show(object[] args)
		{
			window = (UIWindow)args[0];
			// Inserting at the window parent's sibling index pushes that parent one place later,
			// so the fader draws just behind it.
			UIFader item = Lib.AddObject<UIFader>(prefFader, window.transform.parent.parent, true);
			Lib.RectTransformZero(item.gameObject);
			item.window = window;
			// The null check skips a fader that is already destroyed.
			window.callHideBegin = () => { if (item != null) item.Hide(); };
			item.transform.SetSiblingIndex(window.transform.parent.GetSiblingIndex());
		}

		void Hide()
		{

		}
	}
}
