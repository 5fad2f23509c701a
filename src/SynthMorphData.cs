/*
 * Inspector record pairing an animation clip with a blend-shape name and group.
 */
using UnityEngine;

public class SynthMorphData : MonoBehaviour {
	public AnimClip animClip;
	public string shapeName;
	public SynthAnimGroup group;
}
