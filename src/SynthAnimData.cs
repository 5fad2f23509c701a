/*
 * Describes one facial animation as an ID and group plus the clips it drives with a weight for
 * each, along with ID and weight pairs for head and eye presets.
 */
using System.Collections.Generic;
using UnityEngine;

public class SynthAnimData : MonoBehaviour
{
    public string desc;
    public SynthAnimGroup group;
    public string ID;
    public List<SynthAnimDataItem> items;
}

[System.Serializable]
public class SynthAnimDataItem
{
    public AnimClip animClip;
    public float value;
}

[System.Serializable]
public class SynthAnimDataHead
{
    public string ID;
    public float value = 1f;
}


[System.Serializable]
public class SynthAnimDataEyes
{
    public string ID;
    public float value = 1f;
}
