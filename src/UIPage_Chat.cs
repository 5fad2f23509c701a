/*
 * Chat page that only opens and closes its child window, snapping its rect onto its anchors first
 * and destroying its own GameObject when the window's hide ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Caltevex;

public class UIPage_Chat : MonoBehaviour
{
    private UIWindow window;

    void Awake()
    {
        window = transform.GetComponentInChildren<UIWindow>();
        window.callHideEnd = Remove;
    }

    void Start()
    {
    }

    public void Show(params object[] args)
    {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        window.IsOpen(true, args);
    }

    public void Hide(params object[] args)
    {
        window.IsOpen(false, args);
    }

    private void Remove()
    {
        Destroy(gameObject);
    }
}
