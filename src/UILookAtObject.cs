using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UILookAtObject : MonoBehaviour {

    public Camera cam;
    public bool fog;
    CanvasGroup cg;

    void Awake()
    {
		cam = Camera.main;
        cg = GetComponent<CanvasGroup>();
		//layer mask of the layer this gameobject is on
		int renderMask = LayerMask.GetMask(new string[] {LayerMask.LayerToName(gameObject.layer)});
		Camera[] allCameras = Camera.allCameras;
		foreach(Camera item in allCameras)
		{
			//the first camera whose culling mask includes this layer is used
			if (((item.cullingMask & renderMask) > 0))
			{
				cam = item;
				break;
			}
		}
    }
	
	// Update is called once per frame
	void Update () 
    {
        if(cam == null) return;
        if (fog && cg != null)
        {
            float dist = Vector3.Distance(cam.transform.position, transform.position);
            float length = cam.transform.position.magnitude * 2f;
            float fogScale = dist / length;
            cg.alpha = 1f - fogScale + 0.3f;
        }
        transform.LookAt(cam.transform, cam.transform.up);
	}
}
