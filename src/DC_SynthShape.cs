/*
 * Drives blend shapes of a SkinnedMeshRenderer by animation clip, and defines the per-word,
 * phoneme and emotion records used in speech synthesis. Callers pass values on a 0..1 scale, which
 * are multiplied by 100 to Unity's blend-shape weight scale. SetClip sets an absolute weight,
 * while SetClipChange and SetAllClipChange add a delta clamped to between zero and valueMax. Each
 * item's weight field holds the last weight applied, so relative changes build on it.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[System.Serializable]
public class DC_SynthShape {
	public SkinnedMeshRenderer mesh;
	public Dictionary<AnimClip, DC_SynthShapeItem> indexes = new Dictionary<AnimClip, DC_SynthShapeItem>();

	/// <summary>
	/// Zeroes only the mesh weights; each item's stored weight is left as it was, so the next
	/// relative change starts from that stored value.
	/// </summary>
	public void Clear() {
		foreach( DC_SynthShapeItem shapeItem in indexes.Values ) {
			mesh.SetBlendShapeWeight( shapeItem.index, 0 );
		}
	}
	public void SetClip( AnimClip clip, float value ) {
		if( !indexes.ContainsKey( clip ) )
			return;
		// The input is clamped to 0..1 before scaling; 1.3 becomes 1 and yields weight 100.
		if( value < 0 ) value = 0;
		if( value > 1 ) value = 1;
		DC_SynthShapeItem shapeItem = indexes[clip];
		shapeItem.weight = value * 100;
		mesh.SetBlendShapeWeight( shapeItem.index, shapeItem.weight );
	}
	public void SetAllClipChange( float value, float valueMax = 100, SynthAnimGroup group = SynthAnimGroup.None ) {
		foreach( DC_SynthShapeItem shapeItem in indexes.Values ) {
			// Group None applies the change to every item. Example: a weight of 40 with value -0.5
			// gives 40 - 50, which is clamped to 0.
			if( group != SynthAnimGroup.None && shapeItem.group != group ) continue;
			shapeItem.weight += value * 100;
			if( shapeItem.weight < 0 ) shapeItem.weight = 0;
			if( shapeItem.weight > valueMax ) shapeItem.weight = valueMax;
			mesh.SetBlendShapeWeight( shapeItem.index, shapeItem.weight );
		}
	}
	/// <summary>
	/// Does nothing for a clip with no mapped shape. Otherwise it works like SetAllClipChange for a
	/// single item.
	/// </summary>
	public void SetClipChange( AnimClip clip, float value, float valueMax = 100 ) {
		if( !indexes.ContainsKey( clip ) )
			return;
		DC_SynthShapeItem shapeItem = indexes[clip];
		shapeItem.weight += value * 100;
		if( shapeItem.weight < 0 ) shapeItem.weight = 0;
		if( shapeItem.weight > valueMax ) shapeItem.weight = valueMax;
		mesh.SetBlendShapeWeight( shapeItem.index, shapeItem.weight );
	}
}

public class DC_SynthShapeItem {
	public int index;
	public string name;
	public string nameID;
	public float weight;
	public SynthAnimGroup group;
}

[System.Serializable]
public class DC_SynthWord {
	public int index;
	public string word;
	public string wordPunct;
	public float timeStart;
	public float timeMax;
	public float timeEnd;
	public DC_SynthEmo emo = new DC_SynthEmo();
	public float soundLength;
	public int wordID;
	public int pauseGroup;
	public int pauseTime;
	public int synGroup;
	public int volume;
	public int indexPhoneme;
	public Dictionary<int, DC_SynthPhoneme> phonemes;
	public AudioClip mp3;
	public string dur;
	public AudioSource audioSource;

	/// <summary>
	/// The emotion animation id is stored as the string form of the number.
	/// </summary>
	public void SetEmo( int synID, float value = 1 ) {
		emo.animID = synID.ToString();
		emo.value = value;
	}

	public DC_SynthPhoneme SetPhoneme( string phoneme, float timeStart, float timeEnd, Dictionary<string, SynthAnimData> synthDatas ) {
		DC_SynthPhoneme p = new DC_SynthPhoneme();
		p.text = phoneme;
		p.timeStart = timeStart;
		p.timeEnd = timeEnd;
		// timeMax is the midpoint, so a start of 0.2 and an end of 0.4 give 0.3.
		p.timeMax = (timeStart + timeEnd) / 2;
		// Picks the first key, in dictionary order, that contains the phoneme text. If no key
		// contains it, animID stays null.
		foreach( string k in synthDatas.Keys ) {
			if(k.Contains(p.text)) {
				p.animID = k;
				break;
			}
		}
		return p;
	}
}

[System.Serializable]
public class DC_SynthPhoneme {
	public string text;
	public string animID;
	public float time;
	public float timeStart;
	public float timeMax;
	public float timeEnd;
	public float value;
}

[System.Serializable]
public class DC_SynthEmo {
	public string animID;
	public float value;
}
