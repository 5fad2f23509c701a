/*
 * Moves the eye target bone toward a preset pose, turns both eyeballs to look at it within angle
 * limits, and sets eyelid weights from the resulting pitch. SetPreset picks the target and
 * restarts an eased move that Update advances over timer seconds. LateUpdate then applies the
 * camera yaw, aims and clamps the eyes, and writes lid weights into items 1 and 2 of defaultAnim,
 * which must therefore hold at least three items.
 */
using UnityEngine;

public class SynthEyes : MonoBehaviour
{
    public Transform targetPosition;  
    public Transform defaultPosition;

    public float timer = 5f;
    public float value = 1f;

    public SynthPreset[] presets;

    public float moveDist;

    public float dist;

    public Transform cam;
    public Transform boneEyes;
    public Transform boneR;
    public Transform boneL;

    public Transform eyeR;
    public Transform eyeL;

    public float maxLeftRight = 30f;
    public float maxTopBottom = 25f;
    public float maxCloseEyes = 0.3f;
    public float maxOpenEyes = 0.7f;

    public SynthAnimData defaultAnim;

    Vector3 curPosition;

    Quaternion bR;
    Quaternion bL;

    void Awake()
    {
        presets = GetComponentsInChildren<SynthPreset>();

        CameraManager cameraManager = FindObjectOfType(typeof(CameraManager)) as CameraManager;
        cam = cameraManager.cameraFaceTarget;
    }

    void Start()
    {
        bR = boneR.rotation;
        bL = boneL.rotation;
    }

    /// <summary>
    /// Uses the first child preset whose synGroupID equals id, or defaultPosition when id is zero
    /// or less or nothing matches. The move restarts from the bone's current position.
    /// </summary>
    public void SetPreset(int id, float value, float timer)
    {
        this.value = value;
        this.timer = timer;

        Transform preset = defaultPosition.transform;

        if(id > 0)
        {
            foreach(SynthPreset _preset in presets)
            {
                if(_preset.synGroupID == id)
                {
                    preset = _preset.transform;
                    break;
                }
            }
        }

        curPosition = boneEyes.localPosition;

        this.targetPosition = preset;
        this.moveDist = 1f;
    }

    void Update()
    {
        if(this.targetPosition == null)
        {
            return;
        }

        if(this.moveDist > 0f)
        {
            // moveDist falls from 1 to 0 over timer seconds, and the cosine curve eases the
            // motion: dist is 0 at moveDist 1, value/2 at 0.5 and value at 0, so value 0.7 stops
            // 70% of the way to the preset.
            this.moveDist -= Time.deltaTime / timer;

            if(this.moveDist < 0f)
            {
                this.moveDist = 0f;
            }

            this.dist = (Mathf.Cos(this.moveDist * Mathf.PI) + 1f) / 2f * this.value;

            this.boneEyes.localPosition = Vector3.Lerp(this.curPosition, this.targetPosition.localPosition, this.dist);
        }
    }

    void LateUpdate()
    {
        // Only the yaw comes from the camera's local rotation; the bone keeps its own pitch and
        // roll.
        this.boneEyes.localRotation = Quaternion.Euler(this.boneEyes.localRotation.eulerAngles.x, this.cam.localRotation.eulerAngles.y, 
            this.boneEyes.localRotation.eulerAngles.z);

        //Смотрим на целевую кость
        this.eyeR.LookAt(this.boneR);
        this.eyeL.LookAt(this.boneL);

        //Обрезаем вращение
        CheckEyes(eyeR, maxLeftRight + 5f, 360f - maxLeftRight + 5f, maxTopBottom, 360f - maxTopBottom);
        CheckEyes(eyeL, maxLeftRight - 5f, 360f - maxLeftRight - 5f, maxTopBottom, 360f - maxTopBottom);

        //Управляем морганием глез
        if(eyeR.localRotation.eulerAngles.x > 0f && eyeR.localRotation.eulerAngles.x < 180f)
        {
            // Downward pitch x in (0,180) maps to x / maxTopBottom * maxCloseEyes; with defaults,
            // x = 12.5 gives 0.15 and the limit 25 gives 0.3.
            defaultAnim.items[2].value = (1f - (maxTopBottom - eyeR.localRotation.eulerAngles.x) / maxTopBottom) * maxCloseEyes;
        }
        else
        {
            defaultAnim.items[2].value = 0f;
        }

        if(eyeR.localRotation.eulerAngles.x > 180f && eyeR.localRotation.eulerAngles.x < 360f)
        {
            // Upward pitch uses its distance from 360 in the same way, so x = 335 gives 0.7 with
            // defaults.
            defaultAnim.items[1].value = (1f - (maxTopBottom - 360f + eyeR.localRotation.eulerAngles.x) / maxTopBottom) * maxOpenEyes;
        }
        else
        {
            defaultAnim.items[1].value = 0f;
        }
    }

    /// <summary>
    /// Y1 and X1 cap the positive side and Y2 and X2 the side read as above 180. Each test reads
    /// the rotation as left by the test before it.
    /// </summary>
    void CheckEyes(Transform eye, float Y1, float Y2, float X1, float X2)
    {
        if(eye.localRotation.eulerAngles.y < Y2 && eye.localRotation.eulerAngles.y > 180f)
        {
            eye.localRotation = Quaternion.Euler(eye.localRotation.eulerAngles.x, Y2, eye.localRotation.eulerAngles.z);
        }

        if(eye.localRotation.eulerAngles.y > Y1 && eye.localRotation.eulerAngles.y < 180f)
        {
            eye.localRotation = Quaternion.Euler(eye.localRotation.eulerAngles.x, Y1, eye.localRotation.eulerAngles.z);
        }

        if(eye.localRotation.eulerAngles.x < X2 && eye.localRotation.eulerAngles.x > 180f)
        {
            eye.localRotation = Quaternion.Euler(X2, eye.localRotation.eulerAngles.y, eye.localRotation.eulerAngles.z);
        }

        if(eye.localRotation.eulerAngles.x > X1 && eye.localRotation.eulerAngles.x < 180f)
        {
            eye.localRotation = Quaternion.Euler(X1, eye.localRotation.eulerAngles.y, eye.localRotation.eulerAngles.z);
        }
    }
}
