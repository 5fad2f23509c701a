/*
 * Modal editor that crops the current avatar. Show loads the avatar into a texture. DrawContent
 * lays it out as a dimmed background copy and a second copy inside a mask container, which follows
 * a rectangular selection tool centred on the image. Dragging moves the mask, and the masked copy
 * is offset so it stays aligned with the background. CropImage maps the mask back to texture
 * pixels and encodes a full-size JPEG plus a reduced one whose width, or else height, is 200. It
 * then queues both with SHA-1 hex hashes as a server request, saves both locally and raises change
 * and hide events. The window destroys this object when it reports its hide has ended.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIModal_AvatarEditor : MonoBehaviour
{
    public Image edited_image;
    public Image background_image;
    public Image test_crop;
    public RectTransform main_panel;
    public RectTransform mask_container;
    public RectSelectionTool selection_tool;
	
	private Caltevex.UIWindow window;
    private Texture2D main_texture;
    private Vector2 init_drag_pos;

    /// <summary>
    /// Margins kept inside main_panel. Images smaller than the panel minus twice these margins are
    /// shown at native size.
    /// </summary>
    private int image_x_offset = 50;
    private int image_y_offset = 160;
    /// <summary>
    /// Set after each complete layout, so a dimensions change triggers a single redraw.
    /// </summary>
    private bool is_showed;

    void Awake()
    {
        window = transform.GetComponentInChildren<Caltevex.UIWindow>();
		// When the window's hide ends, the whole modal is destroyed.
		window.callHideEnd = Remove;
    }

    public void Show(object[] args)
    {
        GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        window.IsOpen(true, args);

        CustomImage current_image = MainModel.current_loaded_avatar;

        if (current_image != null)
        {
            // With no decoded texture, the bytes are decoded. LoadImage resizes the 60x60
            // placeholder to the image's real size.
            if (current_image.texture == null)
            {
                main_texture = new Texture2D(60, 60, TextureFormat.RGBA32, false);
                main_texture.LoadImage(current_image.image_bytes);
            }
            else
            {
                main_texture = current_image.texture;
            }

            // With no avatar nothing is drawn, but the loading-hide and sound events are still
            // sent.
            DrawContent();
        }

        EventDispatcher.SendEvent(EventName.LoadingHide);
        EventDispatcher.SendEvent(EventName.SoundPlay, "PopupAlert");
    }

    void OnRectTransformDimensionsChange()
    {
        // Clearing the flag first means a dimensions change raised while DrawContent runs does not
        // start a nested redraw.
        if (is_showed)
        {
            is_showed = false;
            DrawContent();
        }
    }

    private void DrawContent()
    {
        CustomImage image_data = new CustomImage(main_texture.width, main_texture.height);

        // The sprite covers the whole texture, with its pivot at the top-left corner.
        Sprite image_sprite = Sprite.Create(main_texture, (new Rect(0, 0, image_data.x, image_data.y)), new Vector2(0f, 1f));

        edited_image.sprite = image_sprite;
        edited_image.GetComponent<RectTransform>().sizeDelta = new Vector2(image_data.x, image_data.y);

        background_image.sprite = image_sprite;
        // The background copy is dimmed to 40% opacity, while the masked copy keeps full opacity.
        background_image.GetComponent<CanvasGroup>().alpha = 0.4f;
        background_image.GetComponent<RectTransform>().sizeDelta = new Vector2(image_data.x, image_data.y);

        // Native-size path. With a panel of 800x1000, an image fits when it is under 700 wide and
        // under 680 tall. A 400x300 image is then centred at (200, -350).
        if (image_data.x < main_panel.rect.size.x - image_x_offset * 2)
        {
            if (image_data.y < main_panel.rect.size.y - image_y_offset * 2)
            {
                background_image.GetComponent<RectTransform>().anchoredPosition = new Vector2(main_panel.rect.size.x / 2 - image_data.x / 2, -(main_panel.rect.size.y / 2 - image_data.y / 2));

                // The selection bounds are the image's world position grown by 10 units on every
                // side. ResizeMask is handed over as the callback.
                selection_tool.InitSelection(() => ResizeMask(), new Rect(background_image.transform.position.x - 10, background_image.transform.position.y + 10,
                                                                            image_data.x + 20, image_data.y + 20));

                // edited_image lives inside mask_container, so its position is the background's
                // minus the container's. This keeps both copies overlapping; ResizeMask and
                // StartDrag repeat the step.
                edited_image.GetComponent<RectTransform>().anchoredPosition = new Vector2(background_image.GetComponent<RectTransform>().anchoredPosition.x - mask_container.anchoredPosition.x,
                                                                                            background_image.GetComponent<RectTransform>().anchoredPosition.y - mask_container.anchoredPosition.y);

                // Centres the selection tool over the image: x = image x + image width/2 - tool
                // width/2, and likewise downward for y.
                selection_tool.GetComponent<RectTransform>().anchoredPosition =
                    new Vector2(background_image.GetComponent<RectTransform>().anchoredPosition.x + background_image.GetComponent<RectTransform>().sizeDelta.x / 2 -
                                    selection_tool.GetComponent<RectTransform>().sizeDelta.x / 2, background_image.GetComponent<RectTransform>().anchoredPosition.y -
                                    (background_image.GetComponent<RectTransform>().sizeDelta.y / 2 - selection_tool.GetComponent<RectTransform>().sizeDelta.y / 2));

                ResizeMask();

                is_showed = true;

                return;
            }
        }

        // Scaled path. A wider-than-tall image is fitted to the panel width minus image_x_offset,
        // with its height scaled by the aspect ratio. Otherwise the image is fitted to the panel
        // height minus image_y_offset.
        float ratio = image_data.x / image_data.y;

        if (ratio > 1)
        {
            ratio = image_data.y / image_data.x;
            background_image.GetComponent<RectTransform>().sizeDelta = new Vector2(main_panel.rect.size.x - image_x_offset, (main_panel.rect.size.x - image_x_offset) * ratio);
        }
        else
        {
            background_image.GetComponent<RectTransform>().sizeDelta = new Vector2((main_panel.rect.size.y - image_y_offset) * ratio, main_panel.rect.size.y - image_y_offset);
        }

        // If the width-fitted height still exceeds the available height, the image is refitted by
        // height instead.
        if (background_image.GetComponent<RectTransform>().sizeDelta.y > main_panel.rect.size.y - image_y_offset)
        {
            ratio = image_data.x / image_data.y;

            background_image.GetComponent<RectTransform>().sizeDelta = new Vector2((main_panel.rect.size.y - image_y_offset) * ratio, main_panel.rect.size.y - image_y_offset);
        }

        edited_image.GetComponent<RectTransform>().sizeDelta = background_image.GetComponent<RectTransform>().sizeDelta;

        // Centred in the panel, with anchored y raised by 15 units.
        background_image.GetComponent<RectTransform>().anchoredPosition = new Vector2(main_panel.rect.size.x / 2 - background_image.GetComponent<RectTransform>().sizeDelta.x / 2,
                                                                                        -(main_panel.rect.size.y / 2 - background_image.GetComponent<RectTransform>().sizeDelta.y / 2) + 15);

        // Unlike the native-size path, the rect sizes are multiplied by UIRootModal.size before
        // the 20-unit padding.
        selection_tool.InitSelection(() => ResizeMask(), new Rect(background_image.transform.position.x - 10, background_image.transform.position.y + 10, background_image.GetComponent<RectTransform>().rect.width * UIRootModal.size + 20,
                                            background_image.GetComponent<RectTransform>().rect.height * UIRootModal.size + 20));

        edited_image.GetComponent<RectTransform>().anchoredPosition = new Vector2(background_image.GetComponent<RectTransform>().anchoredPosition.x - mask_container.anchoredPosition.x,
                                                                                    background_image.GetComponent<RectTransform>().anchoredPosition.y - mask_container.anchoredPosition.y);

        selection_tool.GetComponent<RectTransform>().anchoredPosition = new Vector2(background_image.GetComponent<RectTransform>().anchoredPosition.x + background_image.GetComponent<RectTransform>().sizeDelta.x / 2 -
                                                                                        selection_tool.GetComponent<RectTransform>().sizeDelta.x / 2, background_image.GetComponent<RectTransform>().anchoredPosition.y -
                                                                                        (background_image.GetComponent<RectTransform>().sizeDelta.y / 2 - selection_tool.GetComponent<RectTransform>().sizeDelta.y / 2));

        ResizeMask();

        is_showed = true;
    }

    /// <summary>
    /// Insets the mask 13 units right and 13 units down from the tool's world position. Its size is
    /// the tool's minus 26 / UIRootModal.size in each dimension; with a size of 2, a 300-wide tool
    /// gives a 287-wide mask. The masked copy is then realigned.
    /// </summary>
    void ResizeMask()
    {
        mask_container.transform.position = new Vector3(selection_tool.transform.position.x + 13, selection_tool.transform.position.y - 13, 0);

        mask_container.sizeDelta = new Vector2(selection_tool.GetComponent<RectTransform>().sizeDelta.x - 26 / UIRootModal.size, 
                                                selection_tool.GetComponent<RectTransform>().sizeDelta.y - 26 / UIRootModal.size);

        edited_image.GetComponent<RectTransform>().anchoredPosition = new Vector2(background_image.GetComponent<RectTransform>().anchoredPosition.x - mask_container.anchoredPosition.x,
                                                                                    background_image.GetComponent<RectTransform>().anchoredPosition.y - mask_container.anchoredPosition.y);
    }


    public void CropImage()
    {
        Vector2 source_size = background_image.GetComponent<RectTransform>().sizeDelta;

        // delta_y is the gap between the absolute world y of the mask and of the background, both
        // divided by UIRootModal.size.
        float delta_y = Mathf.Abs(mask_container.transform.position.y / UIRootModal.size) - Mathf.Abs(background_image.transform.position.y / UIRootModal.size);

        float delta_x = mask_container.transform.position.x - background_image.transform.position.x;
        // Adds delta_y to the background height, subtracts the mask height and rescales by
        // UIRootModal.size. GetPixels counts rows from the bottom.
        float delta_y2 = ((background_image.GetComponent<RectTransform>().rect.height + delta_y) - mask_container.rect.height) * UIRootModal.size;

        float mask_width = mask_container.sizeDelta.x;
        float mask_height = mask_container.sizeDelta.y;

        // Offsets and sizes become fractions of the displayed image times the texture size. A
        // 100-unit offset on a 400-wide display of a 1200-wide texture, with size 1, gives x =
        // 300. A 200-wide mask gives 600 pixels.
        float crop_x = delta_x / source_size.x * main_texture.width / UIRootModal.size;
        float crop_y = delta_y2 / source_size.y * main_texture.height / UIRootModal.size;
        float crop_width = mask_width / source_size.x * main_texture.width;
        float crop_height = mask_height / source_size.y * main_texture.height;

        Rect crop = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

        // This is the same fit test as DrawContent's native-size path. There display units are
        // used directly as pixels.
        if (main_texture.width < main_panel.rect.width - image_x_offset * 2 &&
            main_texture.height < main_panel.rect.height - image_y_offset * 2)
        {
            crop = new Rect(delta_x, delta_y2, mask_width, mask_height);
        }
        else
        {
            // A rect running past the right or top edge is shifted back inside; a texture 1200
            // wide with x 700 and width 600 becomes x 600. Negatives are then clamped to 0, and
            // oversize widths or heights become the texture size minus 1.
            crop_x = (crop_x + crop_width) > main_texture.width ? (main_texture.width - crop_width) : crop_x;
            crop_y = (crop_y + crop_height) > main_texture.height ? (main_texture.height - crop_height) : crop_y;

            crop = new Rect(crop_x < 0 ? 0 : crop_x, 
                            crop_y < 0 ? 0 : crop_y,
                            crop_width > main_texture.width ? (main_texture.width - 1) : crop_width, 
                            crop_height > main_texture.height ? (main_texture.height - 1) : crop_height);
        }

        // Fractional rect values are truncated by the int casts.
        Color[] cropped_pixels = main_texture.GetPixels((int)crop.x, (int)crop.y, (int)crop.width, (int)crop.height);


        Texture2D big_texture = new Texture2D((int)crop.width, (int)crop.height, TextureFormat.RGBA32, false);
        big_texture.SetPixels(cropped_pixels);

        // Both textures start from the same pixels. Only small_texture is rescaled below.
        Texture2D small_texture = new Texture2D((int)crop.width, (int)crop.height, TextureFormat.RGBA32, false);
        small_texture.SetPixels(cropped_pixels);


        CustomImage avatar_big_image = new CustomImage(big_texture.width, big_texture.height);
        avatar_big_image.image_bytes = big_texture.EncodeToJPG();


        try
        {
            int width = (int)crop.width;
            int height = (int)crop.height;
            float ratio = 0f;

            // Only one side is capped. A 600x450 crop becomes 200x150 and a 150x300 crop becomes
            // 100x200, but a 250x500 crop becomes 200x400.
            if (crop.width > 200)
            {
                ratio = crop.height / crop.width;
                width = 200;
                height = Mathf.FloorToInt(200 * ratio);
            }
            else if (crop.height > 200)
            {
                ratio = crop.width / crop.height;
                height = 200;
                width =  Mathf.FloorToInt(200 * ratio);
            }

            TextureScale.Bilinear(small_texture, width, height);
        }
        catch (Exception ex)
        {
            // If scaling throws, the error is logged and small_texture is encoded as it stands.
            Debug.LogError("-----------" + ex);
        }

        Debug.LogError("small_text height " + small_texture.height);
        
        CustomImage avatar_small_image = new CustomImage(small_texture.width, small_texture.height);
        avatar_small_image.image_bytes = small_texture.EncodeToJPG();


        // The server request is queued first, then both files are saved, then UserAvatarChanged
        // carries the big image, and finally the modal-hide event is sent.
        SendAvatarToServer(avatar_big_image, avatar_small_image);


        FileSaver.SaveImage(avatar_big_image, true);
        FileSaver.SaveImage(avatar_small_image, false);


        EventDispatcher.SendEvent(EventName.UserAvatarChanged, avatar_big_image);

        EventDispatcher.SendEvent(EventName.WindowModalHide);
    }

    /// <summary>
    /// Stores the small image as the user's avatar along with its SHA-1 hex hash. Builds JSON by
    /// concatenation, which stays valid because base64 and hex contain no quotes. The encoded JSON
    /// is queued on MainModel as a SET_AVATAR request.
    /// </summary>
    private void SendAvatarToServer(CustomImage big_image, CustomImage small_image)
    {
        byte[] mini_bytes;

        System.Security.Cryptography.SHA1 sha1 = System.Security.Cryptography.SHA1.Create();
        mini_bytes = sha1.ComputeHash(small_image.image_bytes);


        UserData.avatar_data = small_image;
        UserData.avatar_data.image_hash = FileSaver.HexStringFromBytes(mini_bytes);

        byte[] big_bytes;

        System.Security.Cryptography.SHA1 sha2 = System.Security.Cryptography.SHA1.Create();
        big_bytes = sha1.ComputeHash(big_image.image_bytes);

        string hash2 = FileSaver.HexStringFromBytes(big_bytes);


        
        string json_data = "{\"mini_avatar\":\"" + Convert.ToBase64String(small_image.image_bytes) + "\", \"mini_avatarHash\":\"" +
            UserData.avatar_data.image_hash + "\", \"big_avatar\":\"" + Convert.ToBase64String(big_image.image_bytes) + "\", \"big_avatarHash\":\"" + hash2 + "\"}";


        QueueServerRequestData request_data = new QueueServerRequestData();
        request_data.queueAgent = Agent.NODE_JS_AGENT;
        request_data.queueMethod = Method.SET_AVATAR;
        request_data.queueKey = Caltevex.Lib.EncodeJsonString(json_data);
        request_data.timeout = 0.1f;

        MainModel.instance.AddQueueRequest(request_data);
    }


    /// <summary>
    /// Records the pointer's offset from the mask so that StartDrag keeps that offset instead of
    /// snapping the mask to the pointer.
    /// </summary>
    public void InitDrag()
    {
        init_drag_pos = new Vector2(Input.mousePosition.x - mask_container.transform.position.x,
                                    Input.mousePosition.y - mask_container.transform.position.y);
    }

    public void StartDrag()
    {
        // With the pointer 50 units right of the mask, moving the pointer to 520 places the mask
        // at 470. The masked copy is then realigned with the background.
        mask_container.transform.position = new Vector3(Input.mousePosition.x - init_drag_pos.x,
                                                        Input.mousePosition.y - init_drag_pos.y, 0);

        edited_image.GetComponent<RectTransform>().anchoredPosition = new Vector2(background_image.GetComponent<RectTransform>().anchoredPosition.x - mask_container.anchoredPosition.x,
                                                                                    background_image.GetComponent<RectTransform>().anchoredPosition.y - mask_container.anchoredPosition.y);
    }

    public void EndDrag()
    {
    }

    /// <summary>
    /// Closes the window. Destruction follows through Remove when the hide ends.
    /// </summary>
    public void Hide(object[] args)
    {
		window.IsOpen(false, args);
    }
	
	public void HideWindow()
	{
		// Closes through the event system rather than calling Hide directly.
		EventDispatcher.SendEvent(EventName.WindowModalHide);
	}
	
	void Remove()
	{
		Destroy(gameObject);
	}
	
	public void Close()
	{
		Hide(null);
	}
}
