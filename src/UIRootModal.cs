/*
 * Hosts modal pages. A show event loads a prefab by path from "New UI/Pages/", parents it here and
 * sends it "Show". A hide event sends "Hide" to every child. Each frame it applies the same
 * minSize/maxSize scaling as UIRoot and stores size, width and height in its own static fields.
 * OnClick opens the native plugin's image picker, and its callback receives the finish reason and
 * the picked texture.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using Caltevex;

public class UIRootModal : MonoBehaviour {
    public static float size;
    public static int width;
    public static int height;
    public bool clearOnStart;
    public float minSize = 625;
    public float maxSize = 700;
    private RectTransform rt;

    public void OnClick()
    {
        // Images are allowed from both sources (eImageSource.BOTH), with a scale factor of 1.
        NPBinding.MediaLibrary.PickImage(eImageSource.BOTH, 1f, OnGetImage);
    }

    private void OnGetImage(ePickImageFinishReason _reason, Texture2D _image)
    {
    }

    private void Awake()
    {
        rt = GetComponent<RectTransform>();

        EventDispatcher.Add(EventName.WindowModalShow, WindowShow);
        EventDispatcher.Add(EventName.WindowModalHide, WindowHide);
        
        if (clearOnStart) Lib.RemoveObjects(transform);
    }

    private void WindowShow(object[] args)
    {
        var resPath = (string)args[0];
        var assetWindow = Resources.Load<GameObject>("New UI/Pages/" + resPath);
        // The child is not renamed here, so modal pages are not hidden by name.
        var window = Lib.AddObject(assetWindow, transform);
        window.SendMessage("Show", args, SendMessageOptions.DontRequireReceiver);
    }

    private void WindowHide(object[] args)
    {
        // No name filtering is done: every modal child is sent "Hide" with the args.
        foreach (Transform tr in transform)
        {
            tr.SendMessage("Hide", args, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Update()
    {
        var minScreenSize = Mathf.Min(Screen.width, Screen.height);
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
            // Between the limits, or when dpi is 10 or less, the modal root stays at scale 1.
            size = 1;
            transform.localScale = Vector3.one;

            width = Screen.width;
            height = Screen.height;
        }
    }
}
