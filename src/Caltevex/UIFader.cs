/*
 * Fader overlay whose animator starts open. Hide closes the linked window and destroys the fader;
 * an animation start while closed also destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Caltevex
{
	public class UIFader : MonoBehaviour 
	{		
		public UIWindow window;

		bool open;
		void Awake()
		{
			open = true;
			GetComponent<Animator>().SetBool("IsOpen", open);
		}

		public void Hide()
		{
			if(window != null) window.IsOpen(false);
			open = false;
			Remove();
		}
		void AnimBegin()
		{
			if(!open) Remove();
		}
		void AnimEnd()
		{
			
		}

		void Remove()
		{
			if(gameObject != null) Destroy(gameObject);
		}
	}
}
