/*
 * Copies the bottom-left 500×500 screen pixels into a UI Image. CreateScreenShot starts a
 * coroutine that waits for the frame to finish, reads the pixels into a new texture, wraps it in a
 * sprite and assigns it to out_image.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TestScreenShotCore : MonoBehaviour {

    public Image out_image;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    public void CreateScreenShot()
    {
        StartCoroutine(ReadScreenShot());
    }

    IEnumerator ReadScreenShot()
    {
        // ReadPixels must run after rendering completes, or it reads an unfinished frame.
        yield return new WaitForEndOfFrame();
        Texture2D screenShot = new Texture2D(500, 500);
        screenShot.ReadPixels(new Rect(0, 0, 500, 500 ), 0, 0);
        screenShot.Apply();

        Sprite spr = Sprite.Create(screenShot, new Rect(0, 0, screenShot.width, screenShot.height), new Vector2(0, 0), 1);

        out_image.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 500);
        out_image.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        out_image.sprite = spr;

    }

}
