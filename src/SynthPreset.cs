/*
 * Inspector record naming a synonym group and describing it and its movement.
 */
using UnityEngine;

public class SynthPreset : MonoBehaviour {
	public int synGroupID;
	public string descGroup;
	public string descMove;
}
