/*
 * Holds one spoken reply: its message and text variants, the words keyed by playback order that
 * SynthMain plays one after another, and the list item whose label receives the typed text.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable] 
public class DC_SynthData
{
    public DC_SystemMessage message;
    
    public int id;
    public int jobID;
    public string text;
    public string textNoTags;
    public string textRequest;
    public string textVolume;
    public string textPauseView;
    public string subject;

    public List<DC_SystemMessageParsedItem> parsed;

    public Dictionary<int, DC_SynthWord> words;

    public List<int> synGroups;
    public List<int> synGroupsWeight;
    public List<int> volumes;

    public float soundLength;

    public UIDialogListItem item;
}
