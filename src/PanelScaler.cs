/*
 * Scales this object's transform so that the screen's shorter side maps to minSize when it is
 * smaller, or to maxSize when it is larger on screens reporting over 100 dpi, and publishes the
 * resulting virtual screen size in the static width and height.
 */
using UnityEngine;

public class PanelScaler : MonoBehaviour {

    public static int width;
    public static int height;

    public float minSize = 625f;
    public float maxSize = 700f;

	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
        float minScreenSize = Mathf.Min(Screen.width, Screen.height);
        if (minScreenSize < minSize)
        {
            // For example, a 1000x500 screen with minSize 625 gives scaler 0.8, width 1250 and
            // height 625.
            float scaler = minScreenSize / minSize;
            width  = (int) (Screen.width/scaler);
            height = (int) (Screen.height/scaler);
            this.transform.localScale = new Vector3(scaler, scaler, scaler);
        }
        else if (minScreenSize > maxSize && Screen.dpi > 100)
        {
            float scaler = minScreenSize / maxSize;
            width  = (int)(Screen.width/scaler);
            height = (int)(Screen.height/scaler);
            this.transform.localScale = new Vector3(scaler, scaler, scaler);
        }
        else
        {
            this.transform.localScale = Vector3.one;
            width = Screen.width;
            height = Screen.height;
        }
    }
}
