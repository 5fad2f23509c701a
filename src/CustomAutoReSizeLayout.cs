/*
 * Sizes this object's RectTransform to fit its content, limited to width, height or both by side.
 * It fits either the extent of its active child RectTransforms or the size of resize_target. The
 * sizing runs in UpdateLayout, which Awake calls once and Update calls every frame;
 * ExecuteInEditMode makes it run in the editor as well. CheckChildrenListeners and InitChild
 * subscribe Resize to CustomLayoutSizeListener events on the target or on the children.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomAutoReSizeLayout : UpdateCycleAction {
	public enum ResizeSide
	{
		ONLY_WIDTH,
		ONLY_HEIGHT,
		WIDTH_HEIGHT
	}

	public ResizeSide side = ResizeSide.WIDTH_HEIGHT;
	public GameObject resize_target;
	public Vector2 spacing;
	public Vector2 additional_size;
	/// <summary>
	/// Lower bound for the target's width and height, applied before additional_size is added; it
	/// is not used when sizing from children.
	/// </summary>
	public Vector2 target_min_size;

	RectTransform rect;
	Vector2 check_size = new Vector2(0, 0);

	void Awake()
	{
		// rect must be set before the first UpdateLayout below, because every branch of it writes
		// rect.sizeDelta.
		rect = gameObject.GetComponent<RectTransform>();
		UpdateLayout();
	}

	void Start()
	{
		CheckChildrenListeners();
	}

	public void CheckChildrenListeners()
	{
		// A set resize_target takes precedence: its listener is reused or added, and no child is
		// subscribed. Without a target, only children that already have a listener are subscribed;
		// none is added to them.
		if (resize_target != null) {
			if (resize_target.GetComponent<CustomLayoutSizeListener> () != null) {
				resize_target.GetComponent<CustomLayoutSizeListener>().resize_callback += Resize;			
			} else 
			{
				var listener = resize_target.AddComponent<CustomLayoutSizeListener>();
				listener.resize_callback += Resize;
			}
		}
		else if(transform.childCount > 0)
		{
			foreach (Transform child in transform) {
				if(child.gameObject.GetComponent<CustomLayoutSizeListener>() != null)
				{
					child.gameObject.GetComponent<CustomLayoutSizeListener>().resize_callback += Resize;
				}
			}
		}
		
		Resize ();
	}

	public void Resize()
	{
	}

	protected override void CallAction()
	{

	}

	public void InitChild(CustomLayoutSizeListener listener)
	{
		// Each call adds one more subscription, so registering the same listener twice makes
		// Resize run twice for each change.
		listener.resize_callback += Resize;
		Resize ();
	}

	private void UpdateLayout()
	{
		// Falls back to the children's extents when there is no target or the target has no
		// RectTransform.
		if (resize_target == null || resize_target.GetComponent<RectTransform>() == null)
		{
			float max_x = 0;
			float max_y = 0;
			foreach (Transform child in transform) {
				// Inactive children are skipped, so hiding a child can shrink the layout.
				if(child.GetComponent<RectTransform>() != null && child.gameObject.activeSelf)
				{
					// max_x holds the largest right edge plus spacing.x. A later child replaces it
					// only if its edge without spacing beats the stored value: a child at x 10
					// with width 50 and spacing 5 gives 65, and a following child ending at 63
					// leaves 65.
					if(child.GetComponent<RectTransform>().anchoredPosition.x + child.GetComponent<RectTransform>().rect.width > max_x)
					{
						max_x = child.GetComponent<RectTransform>().anchoredPosition.x + child.GetComponent<RectTransform>().rect.width + spacing.x;
					}
					
					// Abs makes children placed downward at negative y count by their distance
					// from the top.
					if(Mathf.Abs(child.GetComponent<RectTransform>().anchoredPosition.y) + child.GetComponent<RectTransform>().rect.height > max_y)
					{
						max_y = Mathf.Abs(child.GetComponent<RectTransform>().anchoredPosition.y) + child.GetComponent<RectTransform>().rect.height + spacing.y;
					}
				}
			}

			// With no counted children both maxima stay 0, so the resized axes become
			// additional_size.
			if(side == ResizeSide.WIDTH_HEIGHT)
			{
				rect.sizeDelta = new Vector2((max_x) + additional_size.x, max_y + additional_size.y);
			}
			else if(side == ResizeSide.ONLY_HEIGHT)
			{
				rect.sizeDelta = new Vector2(rect.sizeDelta.x, max_y + additional_size.y);
			}
			else if(side == ResizeSide.ONLY_WIDTH)
			{
				rect.sizeDelta = new Vector2((max_x) + additional_size.x, rect.sizeDelta.y);
			}

		}
		else
		{
			if(side == ResizeSide.WIDTH_HEIGHT)
			{
				// Each axis takes the target size raised to at least target_min_size, then adds
				// additional_size: target width 80, minimum 100 and extra 10 give 110.
				rect.sizeDelta = new Vector2((resize_target.GetComponent<RectTransform>().rect.width < target_min_size.x ? target_min_size.x : resize_target.GetComponent<RectTransform>().rect.width) + additional_size.x, (resize_target.GetComponent<RectTransform>().rect.height < target_min_size.y ? target_min_size.y : resize_target.GetComponent<RectTransform>().rect.height) + additional_size.y);
			}
			else if(side == ResizeSide.ONLY_HEIGHT)
			{
				rect.sizeDelta = new Vector2(rect.sizeDelta.x, (resize_target.GetComponent<RectTransform>().rect.height < target_min_size.y ? target_min_size.y : resize_target.GetComponent<RectTransform>().rect.height) + additional_size.y);
			}
			else if(side == ResizeSide.ONLY_WIDTH)
			{
				rect.sizeDelta = new Vector2((resize_target.GetComponent<RectTransform>().rect.width < target_min_size.x ? target_min_size.x : resize_target.GetComponent<RectTransform>().rect.width) + additional_size.x, rect.sizeDelta.y);
			}
		}
	}

	void Update () {
		UpdateLayout();
	}
}
