/*
 * Opens the friends page, puts the splitter at index 0 and switches it off, and closes the page by
 * hiding the window and the title; the window's hide-end callback then destroys the page.
 */
using Caltevex;
using UnityEngine;

public class UIPage_3D_Friends : MonoBehaviour
{
	public string title;

	private UIWindow window = null;

	void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
	}

	public void Show(object[] args)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		window.IsOpen(true, args);

		EventDispatcher.SendEvent(EventName.Page3DTitleShow, title);

		EventDispatcher.SendEvent(EventName.SplitterSetIndex, 0);
		EventDispatcher.SendEvent(EventName.SplitterOff);
	}

	public void Hide(object[] args)
	{
		window.IsOpen(false, args);
		EventDispatcher.SendEvent(EventName.Page3DTitleHide);
	}

	private void Remove()
	{
		Destroy(gameObject);
	}

}
