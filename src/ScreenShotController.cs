/*
 * Captures the whole screen when the ShowScreenShotController event fires, shows the capture in a
 * crop editor, and on CropImage reads the chosen region back from the screen, saves it as a PNG
 * and hands it to an Android share intent. Init stores the capture in main_texture, which
 * DrawContent and CropImage both read. DrawContent sizes the background and edited images and
 * registers ResizeMask with selection_tool, which calls it back when the selection changes.
 * InitDrag must run before StartDrag, because StartDrag moves the mask by the pointer offset that
 * InitDrag saved. is_showed lets a resize redraw the layout only after a first draw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenShotController : MonoBehaviour
{
    /// <summary>
    /// Private and never assigned in this class, so both offsets stay 0 and the fit tests below
    /// compare against the panel's full size.
    /// </summary>
    private int image_x_offset;
    private int image_y_offset;

    public Image edited_image;
    public Image background_image;
    public Image test_crop;
    public RectTransform main_panel;
    public RectTransform mask_container;
    public RectSelectionTool selection_tool;
    public RectTransform logo;
    public GameObject title;
    public GameObject accept_btn;
    public GameObject decline_btn;
    public GameObject bg;
    public GameObject controlls;
    private Caltevex.UIWindow window;
    private Texture2D main_texture;
    private Vector2 init_drag_pos;

    /// <summary>
    /// Set at the end of each DrawContent; OnRectTransformDimensionsChange clears it before
    /// redrawing, and DrawContent sets it again.
    /// </summary>
    private bool is_showed;

    private void Awake()
    {
        controlls.SetActive(false);
        EventDispatcher.Add(EventName.ShowScreenShotController, Show);
    }

    private void Show()
    {
        this.gameObject.SetActive(true);
        StartCoroutine(TakeScreen());
    }

    IEnumerator TakeScreen()
    {
        // ReadPixels copies from the current render target, so waiting for the end of the frame
        // makes it read the finished frame; Apply then uploads the copied pixels.
        yield return new WaitForEndOfFrame();
        var screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screen.Apply();
        Init(screen);
    }

    public void Init(Texture2D texture)
    {
        Debug.LogError(" ScreenShotController.Init ");
        main_texture = texture;
        DrawContent();
    }

    /// <summary>
    /// Unity calls this when the RectTransform's size changes, which can happen before any content
    /// exists; the is_showed check skips redraws until DrawContent has run once.
    /// </summary>
    private void OnRectTransformDimensionsChange()
    {
        RomanStaticInfo.Log(" On Avatar Modal Window Resize ");
        if (is_showed)
        {
            is_showed = false;
            DrawContent();
        }
    }

    private void DrawContent()
    {
        Debug.LogError(" ScreenShotController.DrawContent ");
        controlls.SetActive(true);

        // The selection starts 20 units wider than this panel and half its height; the y position
        // works out to a quarter of the height, e.g. height 800 gives height 400 and y 200.
        selection_tool.GetComponent<RectTransform>().sizeDelta = new Vector2(this.GetComponent<RectTransform>().rect.width + 20, this.GetComponent<RectTransform>().rect.height / 2);
        selection_tool.GetComponent<RectTransform>().anchoredPosition =
            new Vector2(10, (this.GetComponent<RectTransform>().rect.height / 2) - (this.GetComponent<RectTransform>().rect.height / 2) / 2);

        selection_tool.selection_min_size = new Vector2(this.GetComponent<RectTransform>().rect.width + 20, 200);

        // Built from this panel's rect; its x and y serve as the sprite's width and height below.
        CustomImage image_data =
            new CustomImage(this.GetComponent<RectTransform>().rect.width, this.GetComponent<RectTransform>().rect.height);

        // The pivot (0, 1) anchors the sprite at its top-left corner, which matches the negative y
        // positions used below.
        Sprite image_sprite = Sprite.Create(main_texture, new Rect(0, 0, image_data.x, image_data.y), new Vector2(0, 1));

        edited_image.sprite = image_sprite;
        edited_image.GetComponent<RectTransform>().sizeDelta = new Vector2(image_data.x, image_data.y);

        background_image.sprite = image_sprite;
        // Alpha 0 keeps the background image invisible; it still gives the layout its size and
        // position.
        background_image.GetComponent<CanvasGroup>().alpha = 0;
        background_image.GetComponent<RectTransform>().sizeDelta = new Vector2(image_data.x, image_data.y);

        // Image fits inside the panel unscaled, so it is centred at full size. E.g. panel 1000x800
        // and image 600x400 give position (200, -200); y is negative because positions run
        // downward from the top.
        if (image_data.x < main_panel.rect.width - image_x_offset * 2 && image_data.y < main_panel.rect.height - image_y_offset * 2)
        {
            background_image.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2((main_panel.rect.size.x / 2) - (image_data.x / 2),
                                - ((main_panel.rect.size.y / 2) - (image_data.y / 2)));

            // The selection bounds reach 10 units past the image on every side, so the limit is 20
            // larger than the image in each dimension.
            selection_tool.InitSelection(ResizeMask, new Rect(background_image.transform.position.x - 10, background_image.transform.position.y + 10, image_data.x + 20, image_data.y + 20));

            // edited_image is positioned relative to the mask, so the part shown through the mask
            // lines up exactly with the background image.
            edited_image.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(background_image.GetComponent<RectTransform>().anchoredPosition.x - mask_container.anchoredPosition.x,
                                background_image.GetComponent<RectTransform>().anchoredPosition.y - mask_container.anchoredPosition.y);

            // Centres the selection tool on the background image both horizontally and vertically.
            selection_tool.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(background_image.GetComponent<RectTransform>().anchoredPosition.x +
                    background_image.GetComponent<RectTransform>().sizeDelta.x / 2 - selection_tool.GetComponent<RectTransform>().sizeDelta.x / 2,
                    background_image.GetComponent<RectTransform>().anchoredPosition.y - (background_image.GetComponent<RectTransform>().sizeDelta.y / 2 - selection_tool.GetComponent<RectTransform>().sizeDelta.y / 2)
                );

            ResizeMask();
            is_showed = true;
            return;
        }

        // Wider than tall fits the width and derives the height, otherwise fits the height. E.g.
        // 1920x1080 in a 1000-wide panel gives 1000x562.5.
        float scaleFactor = image_data.x / image_data.y;
        if (scaleFactor > 1)
        {
            scaleFactor = image_data.y / image_data.x;
            background_image.GetComponent<RectTransform>().sizeDelta =
                new Vector2(main_panel.rect.size.x - image_x_offset,
                (main_panel.rect.size.x - image_x_offset) * scaleFactor);
        }
        else
        {
            background_image.GetComponent<RectTransform>().sizeDelta =
                new Vector2((main_panel.rect.size.y - image_y_offset) * scaleFactor,
                            (main_panel.rect.size.y - image_y_offset));
        }

        // A wide image can still be too tall once fitted to the width. E.g. in a panel 500 high,
        // 562.5 is too much, so the image is refitted to height 500 and width 888.9.
        if (background_image.GetComponent<RectTransform>().sizeDelta.y > main_panel.rect.size.y - image_y_offset)
        {
            scaleFactor = image_data.x / image_data.y;
            background_image.GetComponent<RectTransform>().sizeDelta =
                new Vector2((main_panel.rect.size.y - image_y_offset) * scaleFactor,
                (main_panel.rect.size.y - image_y_offset));
        }

        edited_image.GetComponent<RectTransform>().sizeDelta = background_image.GetComponent<RectTransform>().sizeDelta;

        background_image.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        selection_tool.InitSelection(ResizeMask, new Rect(background_image.transform.position.x - 10, background_image.transform.position.y + 10, background_image.GetComponent<RectTransform>().sizeDelta.x + 20, background_image.GetComponent<RectTransform>().sizeDelta.y + 20));

        edited_image.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        selection_tool.GetComponent<RectTransform>().anchoredPosition =
            new Vector2(background_image.GetComponent<RectTransform>().anchoredPosition.x +
                background_image.GetComponent<RectTransform>().sizeDelta.x / 2 - selection_tool.GetComponent<RectTransform>().sizeDelta.x / 2,
                    background_image.GetComponent<RectTransform>().anchoredPosition.y - (background_image.GetComponent<RectTransform>().sizeDelta.y / 2 - selection_tool.GetComponent<RectTransform>().sizeDelta.y / 2)
            );

        ResizeMask();
        is_showed = true;
    }

    private void ResizeMask()
    {
        // The mask sits 13 units inside the selection on every side; a 400x300 selection gives a
        // 374x274 mask. y is reduced because the mask runs down from the top.
        mask_container.transform.position = new Vector3(selection_tool.transform.position.x + 13, selection_tool.transform.position.y - 13, 0);
        mask_container.sizeDelta =
            new Vector2(selection_tool.GetComponent<RectTransform>().sizeDelta.x - 26,
            selection_tool.GetComponent<RectTransform>().sizeDelta.y - 26);

        // Moving the mask would shift the picture inside it, so edited_image is offset by the mask
        // position to keep the picture still.
        edited_image.GetComponent<RectTransform>().anchoredPosition =
            new Vector2(background_image.GetComponent<RectTransform>().anchoredPosition.x - mask_container.anchoredPosition.x,
                        background_image.GetComponent<RectTransform>().anchoredPosition.y - mask_container.anchoredPosition.y);


        // Puts the logo in the selection's bottom-right inner corner with a 12-unit margin; y adds
        // the logo height because the selection extends downward from its anchored top.
        logo.anchoredPosition = new Vector2(
            selection_tool.GetComponent<RectTransform>().anchoredPosition.x + selection_tool.GetComponent<RectTransform>().rect.width - logo.rect.width - 12,
            selection_tool.GetComponent<RectTransform>().anchoredPosition.y - selection_tool.GetComponent<RectTransform>().rect.height + logo.rect.height + 12);
    }

    public void CropImage()
    {
        Vector2 bg_size = background_image.GetComponent<RectTransform>().sizeDelta;

        // mask_y is the mask top relative to the image top, measured in world positions.
        // mask_bottom_y turns it into a distance from the image bottom, because texture pixels
        // count from the bottom. E.g. image top 900, height 600, mask top 700, height 200 gives
        // mask_y -200 and bottom 200.
        float mask_y = Mathf.Abs(mask_container.transform.position.y) - Mathf.Abs(background_image.transform.position.y);

        float mask_x = mask_container.transform.position.x - background_image.transform.position.x;
        float mask_bottom_y = background_image.GetComponent<RectTransform>().sizeDelta.y + mask_y - mask_container.sizeDelta.y;

        float mask_width = mask_container.sizeDelta.x;
        float mask_height = mask_container.sizeDelta.y;

        // Converts display units to texture pixels. E.g. an image shown 1000 wide for a 1920-pixel
        // texture scales x and width by 1.92.
        float crop_x = (mask_x / bg_size.x) * main_texture.width;
        float crop_y = (mask_bottom_y / bg_size.y) * main_texture.height;
        float crop_w = (mask_width / bg_size.x) * main_texture.width;
        float crop_h = (mask_height / bg_size.y) * main_texture.height;

        Rect screenshot_size = new Rect(0, 0, 0, 0);
        // When the texture fits the panel unscaled, display units already equal pixels, so the
        // mask rect is used as is.
        if (main_texture.width < main_panel.rect.size.x - image_x_offset * 2
            && main_texture.height < main_panel.rect.size.y - image_y_offset * 2)
        {
            screenshot_size = new Rect(mask_x, mask_bottom_y, mask_width, mask_height);
        }
        else
        {
            screenshot_size = new Rect(crop_x, crop_y, crop_w, crop_h);
        }

        // Clamps the origin to at least 0 and the size to the screen before reading the region.
        if (screenshot_size.x < 0)
        {
            screenshot_size.x = 0;
        }
        if (screenshot_size.y < 0)
        {
            screenshot_size.y = 0;
        }
        if (screenshot_size.width > Screen.width)
        {
            screenshot_size.width = Screen.width;
        }
        if (screenshot_size.height > Screen.height)
        {
            screenshot_size.height = Screen.height;
        }

        Color[] color_data = main_texture.GetPixels((int)screenshot_size.x,
                    (int)screenshot_size.y,
                    (int)screenshot_size.width,
                    (int)screenshot_size.height);

        // These elements are hidden so they do not appear in the frame that CreateScreenShot reads
        // back. The bg object stays hidden until that coroutine ends.
        title.SetActive(false);
        accept_btn.SetActive(false);
        decline_btn.SetActive(false);
        bg.SetActive(false);
        StartCoroutine(CreateScreenShot(screenshot_size));
    }

    /// <summary>
    /// Reads the cropped region from the rendered screen, not from main_texture, so the capture
    /// shows what is on screen there: the image under the mask and the logo.
    /// </summary>
    IEnumerator CreateScreenShot(Rect bounds)
    {
        yield return new WaitForEndOfFrame();
        var texture = new Texture2D((int)bounds.width, (int)bounds.height, TextureFormat.RGB24, false);

        texture.ReadPixels(bounds, 0, 0);
        texture.Apply();

        title.SetActive(true);
        accept_btn.SetActive(true);
        decline_btn.SetActive(true);

        byte[] bytes = texture.EncodeToPNG();

        // The PNG bytes are already encoded, so the texture can be freed at once.
        Destroy(texture);

        // Uses a fixed file name, so each share replaces the previous file.
        System.IO.File.WriteAllBytes(Application.persistentDataPath + "/ScreenShot.png", bytes);

        ShareImage(Application.persistentDataPath + "/ScreenShot.png",
            "Caltevex", "Caltevex Share", "You can get app in http://www.caltevex.org/");

        // Restores the editor's hidden UI and then closes the editor, ready for the next Show.
        title.SetActive(true);
        accept_btn.SetActive(true);
        decline_btn.SetActive(true);
        bg.SetActive(true);
        this.gameObject.SetActive(false);
        controlls.SetActive(false);
    }

    public static void ShareImage(string imageFileName, string subject, string title, string message)
    {
        try
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "image/*");

            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), title);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");

            AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", imageFileName);
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);

            // The stream extra is attached and the activity started only if the file exists;
            // otherwise nothing is shown.
            bool hasFile = fileObject.Call<bool>("exists");

            Debug.Log("File exist : " + hasFile);

            if (hasFile)
            {
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
                AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                currentActivity.Call("startActivity", intentObject);
            }
        }

        catch (System.Exception e)
        {
            Debug.LogError("Error with create Share message " + e.Message +
                " inner " + e.InnerException);
        }
    }

    /// <summary>
    /// Saves the pointer's offset from the mask, so StartDrag moves the mask without jumping. E.g.
    /// pointer (500,400) and mask (450,380) give offset (50,20).
    /// </summary>
    public void InitDrag()
    {
        init_drag_pos = new Vector2(Input.mousePosition.x - mask_container.transform.position.x, Input.mousePosition.y - mask_container.transform.position.y);
    }

    public void StartDrag()
    {
        // Continuing the example, a pointer at (600,400) puts the mask at (550,380); edited_image
        // is then offset again so the picture stays still.
        mask_container.transform.position = new Vector3(Input.mousePosition.x - init_drag_pos.x, Input.mousePosition.y - init_drag_pos.y, 0f);
        edited_image.GetComponent<RectTransform>().anchoredPosition =
            new Vector2(background_image.GetComponent<RectTransform>().anchoredPosition.x - mask_container.anchoredPosition.x,
                        background_image.GetComponent<RectTransform>().anchoredPosition.y - mask_container.anchoredPosition.y);


    }

    public void EndDrag()
    {

    }


    public void Hide()
    {
        this.gameObject.SetActive(false);
        controlls.SetActive(false);
    }

    /// <summary>
    /// Only sends the hide event; this object's own state is left unchanged.
    /// </summary>
    public void HideWindow()
    {
        EventDispatcher.SendEvent(EventName.WindowModalHide);
    }

    private void Remove()
    {
        Destroy(this.gameObject);
    }

    public void Close()
    {
        Hide();
    }

}
