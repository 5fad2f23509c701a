/*
 * Hosts pages for the 3D window events. It loads a prefab by path from "New UI/Pages/", names it
 * after the path, zeroes its sizeDelta and sends it "Show". Hide events go to one named child or
 * to all children. Each frame it rescales with the same minSize/maxSize rule as UIRoot. Unlike
 * UIRoot, it handles no remove event and keeps the scale factor local; only the virtual width and
 * height are static.
 */
using UnityEngine;
using Caltevex;

public class UIRoot3D : MonoBehaviour {
    public static int width;
    public static int height;
    public bool clearOnStart;
    public float minSize = 625;
    public float maxSize = 700;
    private RectTransform rt;

    private void Awake()
    {
        rt = GetComponent<RectTransform>();

        EventDispatcher.Add(EventName.Window3DShow, WindowShow);
        EventDispatcher.Add(EventName.Window3DHide, WindowHide);
        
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
        window.name = resPath;
        // A zero sizeDelta makes the window the same size as its anchor rectangle inside this
        // root.
        window.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        window.SendMessage("Show", args, SendMessageOptions.DontRequireReceiver);
    }
    
    private void WindowHide(object[] args)
    {
        var name = string.Empty;
        if (args.Length > 0) name = (string)args[0];
        
        foreach (Transform tr in transform)
        {
            // An empty name matches every child; otherwise only the child with that exact name is
            // sent "Hide".
            if (name != string.Empty && tr.name != name) continue;
            tr.SendMessage("Hide", args, SendMessageOptions.DontRequireReceiver);
        }
    }
    
    private void Update()
    {
        var min = Mathf.Min(Screen.width, Screen.height);
        // For example, a 600x800 screen gives size 0.96, width 625 and height 833.
        if (min < minSize)
        {
            float size = min/minSize;
            width = (int) (Screen.width/size);
            height = (int) (Screen.height/size);
            transform.localScale = new Vector3(size, size, size);
        }
        else if (min > maxSize && Screen.dpi > 10)
        {
            float size = min/maxSize;
            width = (int) (Screen.width/size);
            height = (int) (Screen.height/size);
            transform.localScale = new Vector3(size, size, size);
        }
        else
        {
            // In this case width and height are the raw screen size.
            transform.localScale = Vector3.one;

            width = Screen.width;
            height = Screen.height;
        }
    }
}
