/*
 * Turns a chain of neck bones so the head smoothly follows a target pose. SetPreset and Update
 * ease headDirect toward a chosen preset, and LateUpdate lets the helper _head trail behind
 * headDirect. LateUpdate then spreads _head's rotation, taken relative to the first bone's rest
 * pose, across the chain, and the last bone nods by _head's local z. Rest rotations are captured
 * in Start, so nameBones must name at least one bone found under model.
 */
using System.Collections.Generic;
using UnityEngine;

public class SynthHead : MonoBehaviour
{
    public Transform model;

    public Transform targetPosition;  
    public Transform defaultPosition;

    public float timer = 5f;
    public float value = 1f;

    public float slow = 5f;

    public SynthPreset[] presets;

    public float moveDist;

    public float dist;

    public List<string> nameBones;

    public Transform headDirect;
    Quaternion curRotation;
    Vector3 curPosition;

    public List<Transform> necks;
    public List<Quaternion> qBones;

    public Transform _head;

    void Awake()
    {
        // _head is a separate object under the same parent, so it can lag behind headDirect
        // instead of moving with it.
        _head = new GameObject().transform;

        _head.parent = transform.parent; 

        _head.position = headDirect.position; 
        _head.rotation = headDirect.rotation;

        presets = GetComponentsInChildren<SynthPreset>();
    }

    void Start()
    {
        model.gameObject.SetActive(true);

        necks = new List<Transform>();
        for (int i = 0; i < nameBones.Count; i++)
        {
            Transform tN = FindChild(model, nameBones[i]);
            necks.Add(tN);
        }

        qBones = new List<Quaternion>();
        foreach (Transform tN in necks)
        {
            qBones.Add(tN.rotation);
        }
    }

    /// <summary>
    /// Checks direct children first and then searches depth first, returning null when no
    /// descendant has the name.
    /// </summary>
    Transform FindChild(Transform target, string nameChild)
    {
        Transform val = target.FindChild(nameChild);

        if(val != null)
        {
            return val;
        }

        foreach (Transform child in target) 
        {
            val = FindChild(child, nameChild);

            if(val != null)
            {
                return val;
            }
        }

        return val;
    }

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

        // The eased move starts from headDirect's current local pose, so a new preset takes over
        // smoothly mid-move.
        curRotation = headDirect.localRotation;
        curPosition = headDirect.localPosition;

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
            this.moveDist -= Time.deltaTime / timer;

            if(this.moveDist < 0f)
            {
                this.moveDist = 0f;
            }

            this.dist = (Mathf.Cos(this.moveDist * Mathf.PI) + 1f) / 2f * this.value;

            headDirect.localRotation = Quaternion.Lerp(curRotation, targetPosition.localRotation, dist);
            headDirect.localPosition = Vector3.Lerp(curPosition, targetPosition.localPosition, dist);
        }
    }

    void LateUpdate()
    {        
        // This is exponential smoothing: with slow 5 at 60 frames a second, _head closes about 8%
        // of the gap each frame.
        _head.position = Vector3.Lerp(_head.position, headDirect.position, Time.deltaTime * slow);
        _head.rotation = Quaternion.Lerp(_head.rotation, headDirect.rotation, Time.deltaTime * slow);

        Quaternion tDest = Quaternion.Inverse(qBones[0]) * _head.rotation;
        float power = Mathf.Pow(2, necks.Count - 2);

        int i = necks.Count - 1;
        // _head's local z position is used as an angle in degrees about the left axis.
        necks[i].rotation = qBones[i] * Quaternion.AngleAxis(-_head.localPosition.z, Vector3.left);

        for (i = necks.Count - 2; i >= 0; i--)
        {
            // The share doubles toward bone 0. With four bones, bone 2 gets 1/4 of tDest, bone 1
            // gets 1/2 and bone 0 all of it.
            necks[i].rotation = qBones[i] * Quaternion.Lerp(Quaternion.identity, tDest, 1f / power);
            power = power / 2;
        }
    }
}
