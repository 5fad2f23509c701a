/*
 * Places child RectTransforms one after another with items_indent between them, either
 * horizontally from a left or right pivot or vertically downward. After placing them it asks a
 * CustomAutoReSizeLayout on the same object, if one exists, to Resize. Start subscribes
 * UpdateLayout to each child's existing CustomLayoutSizeListener, and InitChild does the same for
 * a listener registered later.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomSortGroup : UpdateCycleAction {
	public enum Orientation
	{
		VERTICAL,
		HORIZONTAL
	}

	public enum PivotType
	{
		LEFT,
		RIGHT
	}

	public Orientation current_orientation = Orientation.HORIZONTAL;
	public float items_indent;
	public PivotType current_type;

	float last_item_pos;

	int child_count;

	void Start()
	{
		CheckChildrenListeners();
	}

	void CheckChildrenListeners()
	{
		if(transform.childCount > 0)
		{
			foreach (Transform child in transform) {
				if(child.gameObject.GetComponent<CustomLayoutSizeListener>() != null)
				{
					child.gameObject.GetComponent<CustomLayoutSizeListener>().resize_callback += UpdateLayout;
				}
			}
		}

		UpdateLayout();
	}

	public void InitChild(CustomLayoutSizeListener listener)
	{
		listener.resize_callback += UpdateLayout;
		UpdateLayout ();
	}

	void UpdateLayout()
	{
		InitCall();
		SortItems();
	}

	protected override void CallAction()
	{
		SortItems();
	}

	private void SortItems()
	{
		// Positions accumulate from 0 along the axis. Every child with a RectTransform is placed,
		// active or not, and its other coordinate is kept.
		last_item_pos = 0;
		if (current_orientation == Orientation.HORIZONTAL) {
			if (current_type == PivotType.LEFT) {
				foreach (Transform child in transform) {
					if (child.GetComponent<RectTransform> () != null) {					
						// Example: widths 100 and 50 with indent 10 put the children at x 0 and
						// 110.
						child.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (last_item_pos, child.GetComponent<RectTransform> ().anchoredPosition.y);
						last_item_pos += child.GetComponent<RectTransform> ().rect.width + items_indent;
					
					}
				}			
			} else if (current_type == PivotType.RIGHT) {
				foreach (Transform child in transform) {
					if (child.GetComponent<RectTransform> () != null) {
						// Each child ends at the running position: the same widths give x -100 and
						// -160, so items grow leftward from 0.
						child.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (last_item_pos - child.GetComponent<RectTransform> ().rect.width, child.GetComponent<RectTransform> ().anchoredPosition.y);
						last_item_pos -= child.GetComponent<RectTransform> ().rect.width + items_indent;
					}
				}
			}
		} else if (current_orientation == Orientation.VERTICAL) {
			// Vertical layout ignores current_type; each child sits at the running y, which drops
			// by the child's height plus items_indent.
			foreach (Transform child in transform)
			{
				if(child.GetComponent<RectTransform>() != null)
				{
					child.GetComponent<RectTransform>().anchoredPosition = new Vector2(child.GetComponent<RectTransform>().anchoredPosition.x, last_item_pos);
					last_item_pos -= child.GetComponent<RectTransform>().rect.height + items_indent;
				}
			}
		}

		child_count = transform.childCount;

		if (GetComponent<CustomAutoReSizeLayout>() != null) {
			GetComponent<CustomAutoReSizeLayout>().Resize();		
		}
	}

}
