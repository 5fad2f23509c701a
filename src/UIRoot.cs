/*
 * Hosts page windows. On a show event it loads a prefab by path from "New UI/Pages/", parents it
 * here, names it after the path and sends it "Show" with the event args. Hide events send "Hide"
 * to one named child or to every child. Remove events destroy an object found by name. Each frame
 * it rescales itself so the shorter screen side falls in the minSize..maxSize range. It publishes
 * the scale and the virtual width and height in static fields.
 */
using UnityEngine;
using Caltevex;

public class UIRoot : MonoBehaviour {
    public static float size;
    public static int width;
    public static int height;
    public bool clearOnStart;
    public float minSize = 625;
    public float maxSize = 700;
    private RectTransform rt;

    private void Awake()
    {
        rt = GetComponent<RectTransform>();

        EventDispatcher.Add(EventName.WindowShow, WindowShow);
        EventDispatcher.Add(EventName.WindowHide, WindowHide);
        EventDispatcher.Add(EventName.WindowRemove, WindowRemove);
        
        // When clearOnStart is set, children placed in the scene are removed on load.
        if (clearOnStart) Lib.RemoveObjects(transform);
    }

    private void WindowShow(object[] args)
    {
        var resPath = (string)args[0];
        var assetWindow = Resources.Load<GameObject>("New UI/Pages/" + resPath);
        if (assetWindow == null)
        {
            DebugLog.Write(DebugLogType.Error, "Не найдено окно для добавления '" + resPath + "'");
            return;
        }
        var window = Lib.AddObject(assetWindow, transform);
        // WindowHide and WindowRemove match windows by this name.
        window.name = resPath;
        window.SendMessage("Show", args, SendMessageOptions.DontRequireReceiver);
    }

    private void WindowHide(object[] args)
    {
        var name = string.Empty;
        // With no name, or an empty one, every child is asked to hide.
        if (args.Length > 0) name = (string)args[0];
        
        foreach (Transform tr in transform)
        {
            if (name != string.Empty && tr.name != name) continue;
            tr.SendMessage("Hide", args, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void WindowRemove(object[] args)
    {
        if (args.Length == 0) return;

        var name = (string)args[0];
     
        // GameObject.Find searches all active objects in the scene, not only children of this
        // root.
        var window = GameObject.Find(name);

        if (window == null) return;

        Destroy(window);
    }

    private void Update()
    {
        var minScreenSize = Mathf.Min(Screen.width, Screen.height);
        // For example, a 1280x500 screen has a shorter side of 500, below 625. That gives size
        // 0.8, width 1600 and height 625.
        if (minScreenSize < minSize)
        {
            size = minScreenSize/minSize;
            width = (int) (Screen.width/size);
            height = (int) (Screen.height/size);
            transform.localScale = new Vector3(size, size, size);
        }
        else if (minScreenSize > maxSize && Screen.dpi > 10)
        {
            size = minScreenSize/maxSize;
            width = (int) (Screen.width/size);
            height = (int) (Screen.height/size);
            transform.localScale = new Vector3(size, size, size);
        }
        else
        {
            // Between the limits, or when dpi is 10 or less, the scale is 1 and the virtual size
            // equals the screen size.
            size = 1;
            transform.localScale = Vector3.one;

            width = Screen.width;
            height = Screen.height;
        }
    }
}
