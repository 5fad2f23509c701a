/*
 * Frames a selected CubeItem with an animated aim box. A CubeItemAim event stores the item, sizes
 * the frame to 110% of its bounds plus addX and addY, and starts the Aim animation. The hide
 * events clear visibility and send PageDescHide. LateUpdate keeps the frame on the item's
 * position, rotation and scale, and shows the mesh only while CameraManager.splitterIndex is below
 * 2.
 */
using UnityEngine;

public class UICubeItemAim : MonoBehaviour
{
	public int addX, addY;

	public Camera cam;

	RectTransform rt;

	Animator anim;

	GameObject mesh;

	CubeItem item;

	bool isVisible;

	void Awake ()
	{
		rt = GetComponent<RectTransform> ();
		anim = GetComponentInChildren<Animator> ();
		mesh = transform.GetChild (0).gameObject;
		isVisible = false;
		EventDispatcher.Add (EventName.CubeItemAim, CubeItemAim);
		EventDispatcher.Add (EventName.CubeInterfaceHide, CubeItemAimHide);
		EventDispatcher.Add (EventName.StupidSwitchsChanged, CubeItemAimHide);
	}

	void CubeItemAim (params object[] args)
	{
		anim.Play ("Aim", -1, 0);
		// The mesh itself is switched on by LateUpdate on the next frame, subject to
		// splitterIndex.
		isVisible = true;
		item = (CubeItem)args [0];
		Rect r = Caltevex.Lib.GetBoundTransform (item.transform);
		// For example, bounds of 200×100 with addX 10 and addY 0 give a frame of 230×110.
		rt.sizeDelta = new Vector2 (r.width * 1.1f + addX, r.height * 1.1f + addY);
		anim.SetBool ("Aim", true);
	}

	void CubeItemAimHide ()
	{
		isVisible = false;
		mesh.SetActive (false);

		EventDispatcher.SendEvent (EventName.PageDescHide);
	}

	void LateUpdate ()
	{
		// The mesh is switched only when the wanted state differs from the current one, so the Aim
		// animation restarts once each time the frame reappears, not every frame.
		if (isVisible && (CameraManager.splitterIndex < 2) != mesh.activeSelf)
		{
			mesh.SetActive (isVisible && CameraManager.splitterIndex < 2);
			if (mesh.activeSelf)
			{
				anim.Play ("Aim", -1, 0);
				anim.SetBool ("Aim", true);	
			}
		}

		// item stays set after a hide, so the frame keeps following it while invisible.
		if (item == null)
			return;
		transform.position = item.transform.position;
		transform.rotation = item.transform.rotation;
		transform.localScale = item.transform.localScale;
	}
}
