/*
 * Keeps the icon to the left of a centred label: each frame, in the editor too, the icon's x is
 * set to minus half the label's preferred width, truncated, so a width of 75 gives -37.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIIconText : MonoBehaviour
{
	public Image icon;

	public Text label;

	RectTransform rtIcon;

	void Awake ()
	{
		Init ();
	}

	void Init ()
	{
		rtIcon = icon.GetComponent<RectTransform> ();
	}

	void Update ()
	{
		if (!Application.isPlaying)
			Init ();
		rtIcon.anchoredPosition = new Vector2 ((int)(-label.preferredWidth / 2), 0);
	}
}
