/*
 * Same fitting as UIResizeToText, but it resizes this object's own rect. There is no dialog
 * lookup, so add_height stays zero. Lookups repeat each frame until both rects are found, and it
 * runs in edit mode too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIResizeToText2 : MonoBehaviour 
{	
	public Text label;
	public ResizeToText resizeToText;
	public RectTransform rtWidthMax;
	public int overWidth = 20;
	public int overHeight = 20;
	RectTransform component;
	RectTransform labelRT;
	float add_height = 0f;

	void Awake()
    {
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (label == null) return;
		if(component == null || labelRT == null)
		{
			component = transform.GetComponent<RectTransform>();
			labelRT = label.GetComponent<RectTransform>();			
		}

		if(component != null && labelRT != null) Resize();
	}

	void Resize()
	{        
        if (resizeToText == ResizeToText.Width || resizeToText == ResizeToText.WidthHeight)
		{
			Vector2 w = component.sizeDelta;
            // E.g. preferred width 100, offsetMin.x 5, offsetMax.x -5 and overWidth 20 give 130.
            w.x = label.preferredWidth + labelRT.offsetMin.x - labelRT.offsetMax.x + overWidth;			
			component.sizeDelta = w;
		}
		// The cap applies in every mode, so even Height-only fitting clamps width to rtWidthMax.
		if(rtWidthMax != null)
		{
			Vector2 w = component.sizeDelta;
			if(w.x > rtWidthMax.rect.width)
			{
				w.x = rtWidthMax.rect.width;
				component.sizeDelta = w;
			}
		}
        if (resizeToText == ResizeToText.Height || resizeToText == ResizeToText.WidthHeight)
		{
			Vector2 h = component.sizeDelta;
            h.y = label.preferredHeight + labelRT.offsetMin.y - labelRT.offsetMax.y + overHeight + add_height;
			component.sizeDelta = h;
		}
	}
}
