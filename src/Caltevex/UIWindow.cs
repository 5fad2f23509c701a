/*
 * Animated window. IsOpen sets the open flag and, after an optional delay, the animator's IsOpen
 * bool. The AnimBegin and AnimEnd methods then toggle activity and input and run the registered
 * show and hide callback lists based on that flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Caltevex
{
	public class UIWindow : MonoBehaviour
	{
		public static int id;
		public bool no_remove;
		List<Action> listShowBegin;
		/// <summary>
		/// Each setter appends to its list, created on first use, so assigning twice keeps both
		/// callbacks.
		/// </summary>
		public Action callShowBegin{set{if(listShowBegin == null) listShowBegin = new List<Action>(); listShowBegin.Add(value);}}
		List<Action> listShowEnd;
		public Action callShowEnd{set{if(listShowEnd == null) listShowEnd = new List<Action>(); listShowEnd.Add(value);}}	
		List<Action> listHideBegin;
		public Action callHideBegin{set{if(listHideBegin == null) listHideBegin = new List<Action>(); listHideBegin.Add(value);}}
		List<Action> listHideEnd;
		public Action callHideEnd{set{if(listHideEnd == null) listHideEnd = new List<Action>(); listHideEnd.Add(value);}}	

		UIFader uiFader;
		Animator _animator;
		CanvasGroup _canvasGroup;

		bool open;

		#region

		void Awake()
		{
			_animator = GetComponent<Animator>();
			_canvasGroup = GetComponent<CanvasGroup>();			
		}

		void RunCalls(List<Action> list)
		{
			if(list == null) return;
			// Null entries are pruned before the list runs.
			list.RemoveAll(item => item == null);
			foreach (Action act in list)
			{
				act();
			}
		}
		#endregion

		public void IsOpen(bool value, float delay = 0)
		{			
			open = value;
			// Opening activates an inactive window first; closing an inactive one does nothing,
			// since the coroutine starts only on an active object.
			if (open && !gameObject.activeSelf) gameObject.SetActive(true);
			if (gameObject.activeSelf) StartCoroutine (Anim (delay));
		}

		public void IsOpen(bool value, object[] args)
		{
			// A close request naming a window applies only if args[0] matches the parent's name;
			// shows and empty names are never filtered. E.g. {"Modal_Login", 0.5f} closes only
			// under a parent named Modal_Login, after 0.5 s.
			if (args != null && args.Length > 0 && value == false && (string)args[0] != string.Empty && transform.parent.name != (string)args[0])
				return;
			float delay = 0f;
			if (args != null && args.Length > 1)
				delay = System.Convert.ToSingle (args [1]);
			IsOpen (value, delay);				
		}

		public void IsSelect(bool value)
		{
			_animator.SetBool ("IsSelect", value);

		}

		IEnumerator Anim(float delay)
		{
			yield return new WaitForSeconds (delay);
			_animator.SetBool("IsOpen", open);
		}

		void AnimBegin()
		{			
			// Input is blocked during every transition and restored only in AnimEnd when open.
			Raycast(false);
			if (open)
			{					
				gameObject.SetActive(true);						
				RunCalls(listShowBegin);	
			}
			else
			{					
				gameObject.SetActive(false);
				// With no_remove set, hide-end callbacks are skipped.
				if(!no_remove) RunCalls(listHideEnd);					
			}
		}

		void AnimEnd()
		{			
			if (open)
			{				
				Raycast(true);
				RunCalls(listShowEnd);
			}
			else
			{
				Raycast(false);
				// Closing ends by running hide-begin callbacks, such as the fader hide registered
				// by UIFaderManager.
				RunCalls(listHideBegin);
			}
		}

		public void Raycast(bool value)
		{
			if(_canvasGroup == null) return;
			// Sets both blocking and interactability; BlockRaycast changes blocking only.
			_canvasGroup.blocksRaycasts = _canvasGroup.interactable = value;
		}

		public void BlockRaycast(bool value)
		{
			_canvasGroup.blocksRaycasts = value;
		}

		public void Show(float delay)
		{
			IsOpen(true, delay);
		}

		public void Hide(float delay)
		{
			IsOpen(false, delay);
		}
	}
}
