/*
 * A popup for choosing how to register. It opens and closes through its UIWindow and destroys
 * itself when hiding ends. Choosing local registration hides this popup and opens the "Register"
 * page. Choosing VK sets a flag and shows the blocking panel.
 */
using UnityEngine;
using Caltevex;

public class UIRegisterProvider : MonoBehaviour
{
    public GameObject panelBlock;
    
    private UIWindow window;
    
    private void Awake()
    {
        window = transform.GetComponentInChildren<UIWindow>();
        window.callHideEnd = Remove;
    }

    private void Start()
    {
        // The block panel stays hidden from Start until RegisterVK activates it.
        panelBlock.SetActive(false);
    }

    public void Show(object[] args)
    {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        
        window.IsOpen(true, args);
    }

    public void Hide(object[] args)
    {
        window.IsOpen(false, args);
    }

    private void Remove()
    {
        Destroy(gameObject);
    }
    
    public void Close()
    {
        EventDispatcher.SendEvent(EventName.WindowHide, name);
    }

    public void RegisterCaltevex()
    {
        EventDispatcher.SendEvent(EventName.WindowHide, new object[] { name });
        // Hide is sent first. The root's WindowShow then reads "Register" as the page path, and
        // the page receives the whole array in its Show.
        EventDispatcher.SendEvent(EventName.WindowShow, new object[] { "Register", 0.5f, "local" });
    }

    private bool showVK;

    public void RegisterVK()
    {
        showVK = true;
        panelBlock.SetActive(true);
    }

    public void RegisterFB()
    {
    }

    private void OnGUI()
    {
        if (showVK)
        {
        }
    }
}
