/*
 * Developer log sinks, the same as RomanStaticInfo under another name.
 */
using UnityEngine;

public static class SelriRio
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
