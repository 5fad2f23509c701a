/*
 * Keeps the aspect ratio measured at Start. In Horizontal mode, the width is recomputed from the
 * current height each frame, so 200×100 followed by a height of 150 gives a width of 300; Vertical
 * mode changes nothing.
 */
using UnityEngine;

public class UIScaling : MonoBehaviour
{
	public enum DirectScaling
	{
		Vertical,
		Horizontal
	}

	public DirectScaling direct;

	RectTransform rt;

	float ratio;

	void Start ()
	{
		rt = transform.GetComponent<RectTransform> ();
		ratio = rt.rect.width / rt.rect.height;
	}

	void LateUpdate ()
	{
		if (ratio == 0)
			return;
		if (direct == DirectScaling.Horizontal)
		{
			float width = ratio * rt.rect.height;
			rt.sizeDelta = new Vector2 (width, rt.sizeDelta.y);
		}
	}
}
