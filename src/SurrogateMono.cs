using UnityEngine;
using UnityEngine.Purchasing;

public class SurrogateMono : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
