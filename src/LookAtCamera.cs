/*
 * Each late frame faces the camera, then turns 180° about local Y.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {

    public Camera cam;

	private void LateUpdate () {
        transform.LookAt(cam.transform, cam.transform.up);
        transform.rotation *= Quaternion.AngleAxis(180f, Vector3.up);
	}
}
