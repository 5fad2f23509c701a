/*
 * Sizes the background layers to fill the camera view every frame and sets their texture tiling
 * from the screen shape.
 */
using UnityEngine;

public class CameraBG : MonoBehaviour 
{
    public Camera cam;
    public Transform layer1;
    public Transform layer2;
    public Transform layerGradient;
    public MeshRenderer mesh1;
    public MeshRenderer mesh2;
    public float size = 3;

	void Update () 
    {
        float x = cam.nearClipPlane + 0.01f;
        float y, aspect;
        // The view height at distance x is 2·x·tan(fov/2); the two layers get twice that size and
        // the gradient gets exactly that size.
        y = Mathf.Tan(cam.fov * Mathf.Deg2Rad * 0.5f) * x * 2f;
        Vector3 v = new Vector3(y * cam.aspect, y, 1);
        layer1.localScale = v * 2;
        layer2.localScale = v * 2;
        layerGradient.localScale = v;

        aspect = (float)Screen.width/(float)Screen.height;
        // Tiling example with size 3: 1920x1080 gives (5.33, 5.33) and 720x1280 gives (1.69,
        // 5.33), so the long-to-short side ratio always sets the vertical repeat.
        if (aspect < 1) 
            y = (float)Screen.height/(float)Screen.width;
        else
            y = aspect;

        mesh1.sharedMaterial.SetTextureScale("_MainTex", new Vector2(aspect * size, y * size));
        mesh2.sharedMaterial.SetTextureScale("_MainTex", new Vector2(aspect * size, y * size));
	}
}
