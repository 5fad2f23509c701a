/*
 * Spins the object about Z and pulses its X and Y scale back and forth between bounds set in
 * Awake.
 */
using UnityEngine;

public class QuadAnim : MonoBehaviour {

    public float speedRotate;
    public float speedScale;
    public float valueScale;
    private float scale;
    private float scaleMin;
    private float scaleMax;

	private void Awake() {
        scale       = transform.localScale.x;
        // The bounds are valueScale percent either side of the starting x scale, e.g. a scale of 2
        // with valueScale 10 gives 1.8 to 2.2.
        scaleMin    = scale - scale / 100f * valueScale;
        scaleMax    = scale + scale / 100f * valueScale;
	}

	private void LateUpdate () {
        transform.Rotate(0f, 0f, speedRotate * Time.deltaTime);
        scale       += speedScale * Time.deltaTime;
        // Reaching a bound clamps the scale and flips the sign of speedScale, so the scale
        // ping-pongs.
        if (scale >= scaleMax) {
            speedScale  = -speedScale;
            scale       = scaleMax;
        }
        if (scale <= scaleMin) {
            speedScale  = -speedScale;
            scale       = scaleMin;
        }
        transform.localScale = new Vector3(scale, scale, 1f);
	}
}
