/*
 * Developer log sinks: errors, information and plain messages go to the Unity console.
 */
using UnityEngine;

public static class RomanStaticInfo
{
	public static void ErrorLog(string text)
	{
		Debug.LogError(text);
	}

	public static void InfoLog(string text)
	{
		Debug.Log(text);
	}

	public static void Log(string text)
	{
		Debug.Log(text);
	}
}
