/*
 * The version label of the scene: ver is the client's version as the start-up check compares it
 * with the configuration ("ver " + client_version_android).
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
	public string ver = "ver 1.0";
}
