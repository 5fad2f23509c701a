// Stand-in of Unity's Application: always playing, data paths in the data folder, Quit ends the player, OpenURL prints the URL.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string dataFolder;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static int targetFrameRate { get; set; }

		// The data folder: env var UNITY_DATA_PATH, default "<current dir>/PlayerData"; created if missing.
		internal static string DataFolder
		{
			get
			{
				if (dataFolder == null)
				{
					string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
					if (string.IsNullOrEmpty(path))
					{
						path = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
					}
					dataFolder = Path.GetFullPath(path);
					Directory.CreateDirectory(dataFolder);
				}
				return dataFolder;
			}
		}

		public static string persistentDataPath
		{
			get { return DataFolder; }
		}

		public static string dataPath
		{
			get { return DataFolder; }
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		public static void Quit()
		{
			Player.Quit();
		}
	}
}
