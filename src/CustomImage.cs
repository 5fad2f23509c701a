/*
 * Holds one image's bytes, texture, sprite, hash and file extension, plus x and y values that only
 * the constructor sets.
 */
using UnityEngine;

public class CustomImage 
{
  private float _x;
  private float _y;
  private byte[] image;
  public string file_extension;
  public Texture2D texture;
  public Sprite sprite;
  public bool can_use;
  
  public string image_hash;

  public CustomImage(float x, float y)
  {
    _x = x;
    _y = y;
  }

  public byte[] image_bytes {
    get { return image; }
    set { image = value; }
  }

  public float x {
    get { return _x; }
  }
  public float y {
    get { return _y; }
  }
}
