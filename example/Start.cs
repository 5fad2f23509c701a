// The start: does the engine's part (the main scene) and runs the frame loop until Application.Quit.
using System;
using UnityEngine;

public static class Start
{
	public static int Main(string[] args)
	{
		Scene.Build();
		TouchConsole.Start();
		Console.WriteLine("console: " + TouchConsole.Help);
		Player.Run();
		return 0;
	}
}
