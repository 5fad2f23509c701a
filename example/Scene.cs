// The main scene, as Unity would load it: its root objects with the components the code finds there.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Scene
{
	// Builds the root objects inactive, sets their serialized defaults and placeholders, then activates them in this order (Awake runs in it).
	public static void Build()
	{
		var scene = new List<GameObject>();
		Add(scene, "EventSystem", typeof(EventSystem));
		Add(scene, "Camera", typeof(Camera));
		// ConnectManager hears ServerConnect before Server does, as in the app's scene.
		Add(scene, "ConnectManager", typeof(ConnectManager));
		Add(scene, "Server", typeof(Server), typeof(ServerSocket));
		Add(scene, "ApiManager", typeof(ApiManager));
		scene.Add(View("UserData"));
		Add(scene, "Login", typeof(Login));
		Add(scene, "xmpp", typeof(xmpp), typeof(CommandManager));
		Add(scene, "Chat", typeof(Chat), typeof(TextTyping));
		Add(scene, "AgentManager", typeof(AgentManager));
		Add(scene, "Admin", typeof(Admin));
		Add(scene, "Log", typeof(Log));
		scene.Add(View("DebugLog"));
		Add(scene, "FPS", typeof(FPS));
		// The spell-check's built-in main dictionary: a plain word list.
		Add(scene, "SpellChecking", typeof(SpellChecking)).GetComponent<SpellChecking>().dictionary = Resources.Load<TextAsset>("main_dictionary");
		scene.Add(View("DynamicElementPool"));
		Add(scene, "SoundManager", typeof(SoundManager));
		Add(scene, "CameraManager", typeof(CameraManager));
		scene.Add(View("Cube"));
		Add(scene, "PS_Manager", typeof(PS_Manager));
		scene.Add(View("Jarvis"));
		Add(scene, "Statistic", typeof(Statistic));
		Add(scene, "Parsing", typeof(Parsing));
		Add(scene, "Face", typeof(Face));
		// The pauses are asset data of the synthesis object, from their placeholder view.
		var synthesis = Add(scene, "Synthesis", typeof(Synthesis), typeof(SynthMain));
		var pauses = View("Pauses");
		pauses.transform.SetParent(synthesis.transform, false);
		pauses.SetActive(true);
		// The face's animation data (phonemes and emotions by ID, and the blend shapes they move), and the speeds of their changes.
		var synthData = View("SynthData");
		synthData.transform.SetParent(synthesis.transform, false);
		synthData.SetActive(true);
		var synthMain = synthesis.GetComponent<SynthMain>();
		synthMain.speedPhonemeChangeIn = 10f;
		synthMain.speedPhonemeChangeOut = 5f;
		synthMain.speedEmoChange = 2f;
		// The head model: its art is missing; the placeholder view holds the bones and items the code indexes.
		var head = View("Head");
		scene.Add(head);
		var main = Add(scene, "Main", typeof(Main));
		main.GetComponent<Main>().head = head;
		// The head's parts that the synthesis holds from the start (Main.MainInit wires them again).
		synthesis.GetComponent<SynthMain>().synthHead = head.GetComponent<SynthHead>();
		synthesis.GetComponent<SynthMain>().synthEyes = head.GetComponent<SynthEyes>();
		Add(scene, "MainModel", typeof(MainModel));
		Add(scene, "LauncherConnector", typeof(LauncherConnector));
		Add(scene, "UIRoot3D", typeof(Canvas), typeof(UIRoot3D));
		var uiRoot = Add(scene, "UIRoot", typeof(Canvas), typeof(UIRoot));
		// The speech window (UISpeech with its recorder SpeechSave) is a window of the scene, closed until its event opens it.
		var speech = View("UISpeech");
		speech.transform.SetParent(uiRoot.transform, false);
		speech.SetActive(true);
		var modal = Add(scene, "UIRootModal", typeof(Canvas), typeof(UIRootModal));
		// The scene's own windows, waiting for their show events: the server log and the text editor.
		foreach (string window in new[] { "UILog", "UIEditText" })
		{
			var go = View(window);
			go.transform.SetParent(modal.transform, false);
			go.SetActive(true);
		}
		scene.Add(View("UILoading"));
		// The splitter moves the three UI roots, so it wakes after them.
		scene.Add(View("UISplitter"));
		Add(scene, "GoogleAnalyticEvent", typeof(GoogleAnalyticEvent));
		// The location kit with its inspector settings (the keys are placeholders: the stand-ins take any).
		var location = Add(scene, "Location", typeof(Location)).GetComponent<Location>();
		location.Debugging = true;
		location.GoogleApiKey = location.OpenWeatherMapApiKey = location.IpinfoToken = "scene-key";
		location.GetGeoInfo = location.GetNearbyPlaces = location.GetElevation = location.GetWeather = true;
		foreach (GameObject root in scene)
		{
			Player.Loaded(root);
		}
		foreach (GameObject root in scene)
		{
			root.SetActive(true);
		}
	}

	// A scene object whose art is missing, from its placeholder view in src/Resources.
	static GameObject View(string name)
	{
		var template = Resources.Load<GameObject>(name);
		template.SetActive(false);
		var go = UnityEngine.Object.Instantiate(template);
		template.SetActive(true);
		go.name = name;
		return go;
	}

	static GameObject Add(List<GameObject> scene, string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		scene.Add(go);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}
}
