/*
 * Turns base64 image data into Unity sprites. The overload with an id caches each sprite in a
 * static dictionary, so later calls with the same id return the first sprite and ignore their
 * base64 argument.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ImageConverter {
    private static Dictionary<string, Sprite> cached_sprites = new Dictionary<string, Sprite>();
    public static Sprite GetSpriteFromBase64(string base64)
    {
        byte[] image_bytes = Convert.FromBase64String(base64);
        // LoadImage replaces the 50x50 placeholder size with the image's own size. The sprite
        // covers the whole texture, with its pivot at the top-left (0,1).
        Texture2D image_texture = new Texture2D(50, 50);
        image_texture.LoadImage(image_bytes);
        
        return Sprite.Create(image_texture, new Rect(0,0,image_texture.width,image_texture.height), new Vector2(0,1));;
    }

    public static Sprite GetSpriteFromBase64(string id, string base64)
    {
        if (!cached_sprites.ContainsKey(id))
        {
            byte[] image_bytes = Convert.FromBase64String(base64);
            Texture2D image_texture = new Texture2D(50, 50);
            image_texture.LoadImage(image_bytes);

            Sprite result = Sprite.Create(image_texture, new Rect(0, 0, image_texture.width, image_texture.height), new Vector2(0, 1));
            cached_sprites.Add(id, result);
        }

        return cached_sprites[id];

    }
}
