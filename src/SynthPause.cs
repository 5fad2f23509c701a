/*
 * Inspector record for a pause kind; Synthesis matches its ID and uses time as milliseconds.
 */
using UnityEngine;

public class SynthPause : MonoBehaviour {
	public int id;
	public string desc;
	public string ID;
	public int time;
}
