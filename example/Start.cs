// The start: does the engine's part (the main scene) and runs the frame loop until Application.Quit.
using System;
using UnityEngine;

public static class Start
{
	public static int Main(string[] args)
	{
		// The setting that points the login page's server field at the backend (the field's PlayerPrefs value).
		string server = Environment.GetEnvironmentVariable("LOGIN_SERVER");
		if (server != null)
		{
			PlayerPrefs.SetString("login_server", server);
		}
		Scene.Build();
		TouchConsole.Start();
		Console.WriteLine("console: " + TouchConsole.Help);
		Player.Run();
		return 0;
	}
}
