/*
 * Animates a title label. On Page3DTitleShow it keeps the previous title, waits a second and fires
 * the Highlighted trigger, then half a second later clears the label and has the TextTyping
 * handler type the new title at speedTyping seconds per character. Page3DTitleHide clears the
 * label and fires Disabled. Only instances with side3D also listen for Page3DTitleRestore, which
 * replays the kept title.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UITitleAnim : MonoBehaviour
{
	public bool side3D;

	public float speedTyping = 0.5f;

	Text titleObj;

	string titleText;

	string titleTextRestore;

	Animator anim;

	void Awake ()
	{
		titleObj = GetComponent<Caltevex.UISkin> ().labels [0];
		anim = GetComponent<Animator> ();
		transform.parent.GetComponent<Caltevex.UILabel> ().text = string.Empty;
		if (side3D)
		{
			EventDispatcher.Add (EventName.Page3DTitleShow, Page3DTitleShow);
			EventDispatcher.Add (EventName.Page3DTitleHide, Page3DTitleHide);
			EventDispatcher.Add (EventName.Page3DTitleRestore, Page3DTitleRestore);
		}
		else
		{
			EventDispatcher.Add (EventName.Page3DTitleShow, Page3DTitleShow);
			EventDispatcher.Add (EventName.Page3DTitleHide, Page3DTitleHide);
		}
	}

	void Page3DTitleShow (params object[] args)
	{
		// A repeat of the same title is ignored, and an inactive object leaves titleText
		// unchanged.
		if (titleText == (string)args [0])
			return;
		if (!gameObject.activeSelf)
			return;
		
		// Only one previous title is kept; Restore does not update it, so repeated restores replay
		// the same title.
		titleTextRestore = titleText;
		titleText = (string)args [0];
		StartCoroutine (Anim (1, "Highlighted"));
	}

	void Page3DTitleHide ()
	{
		titleObj.text = string.Empty;
		anim.SetTrigger ("Disabled");
	}

	void Page3DTitleRestore ()
	{
		titleText = titleTextRestore;
		StartCoroutine (Anim (1, "Highlighted"));
	}

	IEnumerator Anim (float delay, string animName)
	{
		yield return new WaitForSeconds (delay);
		anim.SetTrigger (animName);
		yield return new WaitForSeconds (0.5f);
		titleObj.text = string.Empty;
		// Typing starts from an empty label, and any typing job already running on this Text is
		// replaced.
		EventDispatcher.SendEvent (EventName.TextTyping, titleObj, titleText, speedTyping);
	}
}
