/*
 * Opens its window as soon as it awakes, and opens any given URL with the system's default
 * handler.
 */
using Caltevex;
using UnityEngine;

public class UIPage_3D_Install : MonoBehaviour
{
	
	private UIWindow window = null;



	void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.IsOpen(true, null);

	}
	
	public void GoURL(string url)
	{
		Application.OpenURL(url);
	}
}
