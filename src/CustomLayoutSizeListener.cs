/*
 * Raises resize_callback whenever Unity reports a change in this object's RectTransform
 * dimensions, unless can_send is false.
 */
using UnityEngine;


public class CustomLayoutSizeListener : MonoBehaviour{
	public delegate void OnResizeCallback();
	public event OnResizeCallback resize_callback;

	public bool can_send = true;

	void OnRectTransformDimensionsChange()
	{
		if (resize_callback != null && can_send) {
			resize_callback();
		}
	}
}
