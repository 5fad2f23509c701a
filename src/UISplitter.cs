/*
 * Lays out the screen roots and handles the splitter. Each frame it eases the main, 3D and modal
 * roots and the custom container toward sizes derived from UIRoot's width, height and scale.
 * Splitter events show or hide the side buttons, and presses and drags raise panel-move events.
 * ScreenResized fires once a requested resize settles.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UISplitter : MonoBehaviour {

	public static bool resize;
	public GameObject buttonL, buttonR, custom_ui_elements_container;
	public int val;
	
	RectTransform rect;
	bool down;
	Vector3 point;
	RectTransform rootRect, root3DRect, rootModal, custom_container;

	void Awake()
	{
		rect = GetComponent<RectTransform>();
		// UIRoot, UIRoot3D, UIRootModal and the container must all exist; their RectTransforms are
		// read without checks.
		rootRect = FindObjectOfType<UIRoot>().GetComponent<RectTransform>();
		root3DRect = FindObjectOfType<UIRoot3D>().GetComponent<RectTransform>();
	    rootModal = FindObjectOfType<UIRootModal>().GetComponent<RectTransform>();
		custom_container = custom_ui_elements_container.GetComponent<RectTransform> ();

		EventDispatcher.Add(EventName.SplitterOn, SplitterOn);
		EventDispatcher.Add(EventName.SplitterOff, SplitterOff);
	}

	void SplitterOn()
	{
		buttonL.SetActive(true);
		buttonR.SetActive(true);
	}

	void SplitterOff()
	{
		buttonL.SetActive(false);
		buttonR.SetActive(false);
	}

	public void PanelToLeft()
	{
		EventDispatcher.SendEvent(EventName.SplitterMoveLeft);
	}

	public void PanelToRight()
	{
		EventDispatcher.SendEvent(EventName.SplitterMoveRight);
	}
	
	void Update()
	{
		// The border scales with UIRoot.size, e.g. size 1.5 gives a 15 px border and a root y of
		// -105.
		int overRootBorder = (int)(10 * UIRoot.size);
		int position3DRoot = 0;
		int widthRoot = UIRoot.width - 20;
		int width3DRoot = UIRoot.width;


		// A width of exactly 20 would give zero, so full width is used instead.
		if(widthRoot == 0) widthRoot = UIRoot.width;
		if(width3DRoot == 0) width3DRoot = UIRoot.width;

		int _height = UIRoot.height;

		// Odd sizes round down to even, e.g. width 1025 gives 1005, then 1004, and a modal width
		// of 1024.
		if (widthRoot % 2 == 1)
			widthRoot--;
		if (_height % 2 == 1)
			_height--;
		
		// Each Lerp covers deltaTime*10 of the remaining gap per frame, about a sixth at 60 fps,
		// so sizes ease in rather than jump.
		rootRect.anchoredPosition = Vector3.Lerp(rootRect.anchoredPosition, new Vector2(overRootBorder, (int)(-70f * UIRoot.size)), Time.deltaTime * 10f);
		rootRect.sizeDelta = Vector2.Lerp(rootRect.sizeDelta, new Vector2(widthRoot, _height - val), Time.deltaTime * 10f);
		custom_container.anchoredPosition = Vector3.Lerp(custom_container.anchoredPosition, new Vector2(overRootBorder, 0), Time.deltaTime * 10f);

		// The 3D root's position is set directly; only its size eases.
		root3DRect.anchoredPosition = new Vector2(position3DRoot, 0);
		root3DRect.sizeDelta = Vector2.Lerp(root3DRect.sizeDelta, new Vector2(width3DRoot, _height), Time.deltaTime * 10f);

		rootModal.sizeDelta = Vector2.Lerp(rootModal.sizeDelta, new Vector2(widthRoot + 20, _height), Time.deltaTime * 10f);
		custom_container.sizeDelta = Vector2.Lerp (custom_container.sizeDelta, new Vector2(widthRoot + 20, _height), Time.deltaTime * 10f);

		// resize is a public static flag; ScreenResized fires once, when the root size is within
		// 0.01 of its target.
		if(resize)
		{
			if(Vector2.Distance(rootRect.sizeDelta, new Vector2(widthRoot, _height - val)) < 0.01f)
			{
				resize = false;
				EventDispatcher.SendEvent(EventName.ScreenResized);
			}
		}
	}	

	public void Down()
	{
		down = true;
		point = Input.mousePosition;
	}

	public void Up()
	{
		// Releasing over the splitter only cancels the drag.
		if(down)
		{
			down = false;
		}
	}
	
	public void Out()
	{
		if(down)
		{
			down = false;
			// Leaving while pressed acts as a swipe: pressed at x 300 and left at 350 gives
			// MoveRight; an equal or smaller x gives MoveLeft.
			if (point.x - Input.mousePosition.x < 0) EventDispatcher.SendEvent(EventName.SplitterMoveRight);
			else EventDispatcher.SendEvent(EventName.SplitterMoveLeft);
		}
	}
}
