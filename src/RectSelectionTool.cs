using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The crop frame of the avatar editor and of the screenshot sharer. Its RectTransform is the
/// selection: the top-left corner (its position) and its size (sizeDelta). Dragging inside the
/// frame moves it, dragging its bottom-right corner resizes it, never below selection_min_size;
/// the frame stays within the area given to InitSelection, and each change calls the callback.
/// </summary>
public class RectSelectionTool : MonoBehaviour, IBeginDragHandler, IDragHandler
{
	/// <summary>
	/// Size of the bottom-right corner that resizes.
	/// </summary>
	const float CORNER_SIZE = 40f;

	public Vector2 selection_min_size = new Vector2(100f, 100f);

	Action on_changed;
	/// <summary>
	/// In world coordinates: x, y the top-left corner, then width and height.
	/// </summary>
	Rect area;
	bool resizing;
	RectTransform rt;

	public void InitSelection(Action onChanged, Rect area)
	{
		on_changed = onChanged;
		this.area = area;
		rt = GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(Mathf.Min(rt.sizeDelta.x, area.width / transform.lossyScale.x), Mathf.Min(rt.sizeDelta.y, area.height / transform.lossyScale.y));
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		Vector3 corner = transform.position + new Vector3(rt.sizeDelta.x, -rt.sizeDelta.y, 0);
		resizing = Mathf.Abs(eventData.position.x - corner.x) < CORNER_SIZE && Mathf.Abs(eventData.position.y - corner.y) < CORNER_SIZE;
	}

	public void OnDrag(PointerEventData eventData)
	{
		Vector3 position = transform.position;
		if (resizing)
		{
			float width = Mathf.Clamp(rt.sizeDelta.x + eventData.delta.x, selection_min_size.x, area.x + area.width - position.x);
			float height = Mathf.Clamp(rt.sizeDelta.y - eventData.delta.y, selection_min_size.y, position.y - (area.y - area.height));
			rt.sizeDelta = new Vector2(width, height);
		}
		else
		{
			float x = Mathf.Clamp(position.x + eventData.delta.x, area.x, area.x + area.width - rt.sizeDelta.x);
			float y = Mathf.Clamp(position.y + eventData.delta.y, area.y - area.height + rt.sizeDelta.y, area.y);
			transform.position = new Vector3(x, y, position.z);
		}
		on_changed();
	}
}
