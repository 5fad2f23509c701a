// Test fixture: the backend stand-in as a process of its own on the app's fixed ports, seeded with two users (or more); and the app's scene as the start builds it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class Backend : IDisposable
{
	// The test assembly's folder, tests/bin/Debug/, and the repository root three levels up.
	public static readonly string Bin = Path.GetDirectoryName(typeof(Backend).Assembly.Location);
	public static readonly string Root = Path.GetFullPath(Path.Combine(Bin, "..", "..", ".."));
	public const string Http = "http://127.0.0.1:8080";
	public readonly string DataDir = Temp("server");
	readonly Process server;
	readonly StringBuilder output = new StringBuilder();

	public Backend() : this(new string[0], new string[0])
	{
	}

	Backend(string[] options, string[] users)
	{
		users = new[] { "alice", "secret", "bob", "secret2" }.Concat(users).ToArray();
		for (int i = 0; i < users.Length; i += 2)
			Run("--add-user", users[i], users[i + 1], "--data", DataDir).WaitForExit();
		var ready = new ManualResetEvent(false);
		server = Run(new[] { "--data", DataDir }.Concat(options).ToArray());
		server.OutputDataReceived += (s, e) =>
		{
			lock (output)
			{
				output.AppendLine(e.Data);
			}
			if (e.Data == "server ready")
			{
				ready.Set();
			}
		};
		server.ErrorDataReceived += (s, e) =>
		{
			lock (output)
			{
				output.AppendLine(e.Data);
			}
		};
		server.BeginOutputReadLine();
		server.BeginErrorReadLine();
		if (!ready.WaitOne(TimeSpan.FromSeconds(30)))
		{
			Dispose();
			throw new Exception("the server stand-in did not start (ports 5000, 5222, 8080 free?):\n" + output);
		}
	}

	// A server with start-up options (--message M, --client-version V).
	public static Backend With(params string[] options)
	{
		return new Backend(options, new string[0]);
	}

	// A server whose store also holds these users (login, password, ...).
	public static Backend WithUsers(params string[] users)
	{
		return new Backend(new string[0], users);
	}

	public void Dispose()
	{
		if (server.HasExited)
		{
			Console.WriteLine("the server stand-in ended by itself:\n" + output);
		}
		else
		{
			server.Kill();
		}
		server.WaitForExit();
	}

	static Process Run(params string[] args)
	{
		var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, "stubs/Server/bin/Debug/Server.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
		info.UseShellExecute = false;
		info.RedirectStandardOutput = true;
		info.RedirectStandardError = true;
		return Process.Start(info);
	}

	public static string Temp(string name)
	{
		string path = Path.Combine(Path.GetTempPath(), "tests-" + name + "-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}
}

[CollectionDefinition("backend")]
public class BackendCollection : ICollectionFixture<Backend>
{
}

// The app as the start joins it: a fresh scene on blank PlayerPrefs, driven by frames and the touch console.
public static class App
{
	static readonly string dataPath = Backend.Temp("player");

	// Before the engine first runs: its data folder, its views (also when the runner loads the tests in its own app domain) and the redirect of every URL to the stand-in.
	static App()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
		Environment.SetEnvironmentVariable("UNITY_RESOURCES", Path.Combine(Backend.Bin, "Resources"));
		Environment.SetEnvironmentVariable("WWW_REDIRECT", Backend.Http);
	}

	// Builds the scene on blank PlayerPrefs and runs frames until the start-up check has opened the login page (true), a message (false) or time is out.
	public static bool Open()
	{
		File.Delete(Path.Combine(dataPath, "PlayerPrefs.json"));
		Player.Reset();
		// As a new process: the settings a login loaded stay in the app's statics, so that the next login wouldn't ask again; the Messenger's listeners of the last scene's pages,
		// the push service's listeners of its push models, the search form's last choices, the recorder's status, the speech's state and Jarvis's mode stay too.
		typeof(SpeechSave).TypeInitializer.Invoke(null, null);
		Synthesis.busy = Synthesis.wait = Synthesis.talk = false;
		Jarvis.mode = 0;
		foreach (FieldInfo field in typeof(UTNotifications.Manager).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
		{
			field.SetValue(UTNotifications.Manager.Instance, null);
		}
		foreach (FieldInfo field in typeof(UIPage_FindFriends).GetFields(BindingFlags.Public | BindingFlags.Static))
		{
			field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		}
		UserData.settings = null;
		UserData.clientSettings = UserData.friendSettings = null;
		UserData.groups = null;
		UserData.friends = null;
		MessengerInternal.eventTable.Clear();
		PlayerPrefs.SetString("login_server", "localhost");
		Scene.Build();
		WaitFor(() => IsOpen("Page_3D_Login") || IsOpen("Modal_Message"), 15);
		return IsOpen("Page_3D_Login");
	}

	// Runs frames until cond is true, then two more so that the labels show the new texts.
	public static bool WaitFor(Func<bool> cond, double seconds)
	{
		bool met = Player.RunUntil(cond, seconds);
		Player.RunFrames(2);
		return met;
	}

	// Closes the bus connection as the app does (ServerDisconnect), then ends the scene.
	public static void Close()
	{
		if (!Player.IsQuitting)
		{
			EventDispatcher.SendEvent(EventName.ServerDisconnect);
			Player.RunFrames(2);
		}
		Player.Reset();
	}

	// Types the login and password into the login page and taps its login button.
	public static void Login(string login, string password)
	{
		TouchConsole.Run("type", "Page_3D_Login", "labelLogin", login);
		TouchConsole.Run("type", "Page_3D_Login", "labelPass", password);
		TouchConsole.Run("tap", "Page_3D_Login", "LoginSend");
	}

	public static bool IsOpen(string page)
	{
		return TouchConsole.Pages().Any(p => p.name.StartsWith(page));
	}

	// What the user sees: the open pages and their texts (for failure messages).
	public static string Screen()
	{
		return "quitting " + Player.IsQuitting + "\n" + string.Join("\n", TouchConsole.Pages().Select(p => "page " + p.name + "\n" + TouchConsole.Show(p)));
	}

	public static string Shown(string page)
	{
		return TouchConsole.Run("show", page);
	}
}

// Hears an app event from a scene object of its own, so that its listener goes with the scene (EventDispatcher drops a destroyed target's listeners).
public class Probe : MonoBehaviour
{
	public readonly List<object[]> Heard = new List<object[]>();
	public Action<object[]> Then;

	public static Probe Listen(EventName name)
	{
		Probe probe = new GameObject("Probe " + name).AddComponent<Probe>();
		EventDispatcher.Add(name, (Action<object[]>)probe.Hear);
		return probe;
	}

	void Hear(object[] args)
	{
		Heard.Add(args);
		if (Then != null)
		{
			Then(args);
		}
	}
}
