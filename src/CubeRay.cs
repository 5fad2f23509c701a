/*
 * Aims at target each frame and sets z scale to the distance, e.g. 5 units gives (1, 1, 5).
 */
using UnityEngine;

public class CubeRay : MonoBehaviour {

    public Transform target;

	private void Update() {
        if (target == null) {
            return;
        }
        transform.LookAt(target);
        float dist = Vector3.Distance(transform.position, target.position);
        transform.localScale = new Vector3(1f, 1f, dist);
	}
}
