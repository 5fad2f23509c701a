/*
 * Holds references to a synthetic character's mesh, default animation, head, eyes and light rig.
 * On Start it reparents the light rig under the face camera.
 */
using UnityEngine;

public class SynthModel : MonoBehaviour {
    public Transform mesh;
    public SynthAnimData defaultAnim;

    public SynthHead synthHead;
    public SynthEyes synthEyes;

    public Transform rootLight;

    private void Start() {
        rootLight.parent = FindObjectOfType<CameraManager>().cameraFace;
    }
}
