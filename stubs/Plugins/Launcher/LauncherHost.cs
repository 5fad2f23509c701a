// Stand-in of the launcher that hosts the app: it keeps what the app hands it, and its file manager chooses the file that PICK_TEXT names (none: cancelled).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LauncherHost
{
	public static readonly List<string> Received = new List<string>();

	public static void Receive(string command, string value)
	{
		Received.Add(command + " " + value);
		Debug.Log("Launcher " + command + " " + value);
	}

	public static string ChooseFile(string title, string pattern)
	{
		Receive("ShowFileManager", title + "|" + pattern);
		return Environment.GetEnvironmentVariable("PICK_TEXT");
	}
}
