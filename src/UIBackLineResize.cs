/*
 * Each frame, sets the inner edges of the two side lines to plus or minus half of this object's
 * width plus the target's width less 10; for example, widths of 200 and 110 give ±150.
 */
using UnityEngine;

public class UIBackLineResize : MonoBehaviour
{
	public RectTransform target;

	public RectTransform lineLeft;

	public RectTransform lineRight;

	RectTransform rt;

	void Awake ()
	{
		rt = GetComponent<RectTransform> ();
	}

	void LateUpdate ()
	{
		lineLeft.offsetMax = new Vector2 (-(rt.rect.width + (target.rect.width - 10)) / 2, lineLeft.offsetMax.y);
		lineRight.offsetMin = new Vector2 ((rt.rect.width + (target.rect.width - 10)) / 2, lineRight.offsetMin.y);
	}
}
