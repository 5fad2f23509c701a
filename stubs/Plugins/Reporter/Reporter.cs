// Stand-in of the Logs Viewer's Reporter: its on-screen log overlay has nothing to draw without a screen.
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public void OnGUIDraw()
	{
	}
}
