/*
 * Declares a component with empty Start and Update methods.
 */
using UnityEngine;
using DG.Tweening;

public class CubeInterfaceItem : MonoBehaviour {
	void Start () {
		
	}
	
	void Update () {
		
	}
}
