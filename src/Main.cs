/*
 * Drives start-up and remembers which pages are showing. Awake applies the quality level, loads or
 * creates the saved settings and registers handlers that record the shown cube, face, 3D window,
 * window and cube interface. Start fetches a remote version page, and MainInit opens the first
 * pages and wires the head model into Face and SynthMain only when that page parses, has an empty
 * message and matches the Android version. SaveStackPages captures the recorded page state and
 * GoToStackPages replays it, so the save has to happen first. Update handles the back key with a
 * half-second double-press window. The rest of the file holds plain data classes for settings,
 * statistics and configuration.
 */
#define ANDROID
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text;
using System.IO;

public class Main : MonoBehaviour
{
	public static GoogleAnalyticsV4 googleAnalytics;

	//не оптимально, возможно будем масштабировать....
	#region LOCAL DATA

	public static DC_Config config;
	/// <summary>
	/// Loaded from the "setting" PlayerPrefs key in Awake and written back by SaveSetting.
	/// </summary>
	public static DC_Setting setting;

	public static bool isAutoConnect;
	public static bool isDisconnect;

	#endregion

	/// <summary>
	/// Current page names, updated from the first event argument by the show and hide handlers
	/// below.
	/// </summary>
	public static string window3DName;
	public static string windowName;
	public static string cubeInterfaceName;
	/// <summary>
	/// Always four entries in fixed order after SaveStackPages: cube_face, 3D window, window, cube
	/// interface.
	/// </summary>
	public static List<string> stackPages;

	public static Main instance;
	public static bool localData;
	public bool local;
	public bool slowed;

	//local
	public static int accessLevel;

	public Transform targetHead;
	public GameObject head;

	/// <summary>
	/// Holds "cube" and/or "face", each added at most once and removed by Replace, e.g. "cubeface"
	/// when both are shown.
	/// </summary>
	public static string cube_face = string.Empty;

	#region SAVE SETTING

	/// <summary>
	/// сохранение рузультата установок приложения
	/// </summary>
	public static void SaveSetting()
	{
		string json = DataClass.ToJson(setting);
		PlayerPrefs.SetString("setting", json);
		// Save flushes PlayerPrefs to disk at once, not only on quit.
		PlayerPrefs.Save();
	}

	public static void SaveStackPages()
	{
		if (stackPages == null)
		{
			stackPages = new List<string>();
		}

		// Clearing before the adds keeps exactly four entries no matter how often it is called.
		stackPages.Clear();
		stackPages.Add(cube_face);
		stackPages.Add(window3DName);
		stackPages.Add(windowName);
		stackPages.Add(cubeInterfaceName);
	}

	/// <summary>
	/// переход по стеку страниц
	/// </summary>
	public static void GoToStackPages()
	{
		// Hides everything first and then shows only what was recorded. An empty 3D window name
		// shows no 3D window, while the plain window is always reshown.
		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.WindowHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);

		//Cube
		if (stackPages[0].Contains("cube"))
		{
			EventDispatcher.SendEvent(EventName.CubeShow);
			EventDispatcher.SendEvent(EventName.CubeInterfaceShow, stackPages[3], 0.5f);
		}
		else
		{
			EventDispatcher.SendEvent(EventName.CubeHide);
		}
		//Face
		if (stackPages[0].Contains("face"))
		{
			EventDispatcher.SendEvent(EventName.FaceShow);
		}
		else
		{
			EventDispatcher.SendEvent(EventName.FaceHide);
		}

		//Window_3D
		if (stackPages[1] != string.Empty)
		{
			EventDispatcher.SendEvent(EventName.Window3DShow, stackPages[1], 0.5f);
			EventDispatcher.SendEvent(EventName.BottomMenuFriendMessages, false);
		}

		//Window
		EventDispatcher.SendEvent(EventName.WindowShow, stackPages[2], 0.5f);
	}

	#endregion

	void Awake()
	{
		RomanStaticInfo.ErrorLog("=======Awake Main=======");

		instance = this;
		localData = local;

		QualitySettings.vSyncCount = 0;

		// A stored value equal to the default, or a missing key, writes 6, so the key always
		// exists after the first start.
		if (PlayerPrefs.GetInt("setup_quality", 6) == 6)
		{
			PlayerPrefs.SetInt("setup_quality", 6);
		}

		QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("setup_quality", 6));

		#region SETTING

		string json = PlayerPrefs.GetString("setting", string.Empty);

		// On first start a default DC_Setting is stored at once, so later starts read JSON instead
		// of creating defaults again.
		if (json == string.Empty)
		{
			setting = new DC_Setting();
			SaveSetting();
		}
		else
		{
			setting = DataClass.ToObject<DC_Setting>(json);
		}

		#endregion

		EventDispatcher.Add(EventName.LogFileAdd, LogFileAdd);
		EventDispatcher.Add(EventName.FaceShow, FaceShow);
		EventDispatcher.Add(EventName.FaceHide, FaceHide);
		EventDispatcher.Add(EventName.CubeShow, CubeShow);
		EventDispatcher.Add(EventName.CubeHide, CubeHide);
		EventDispatcher.Add(EventName.Window3DShow, Window3DShow);
		EventDispatcher.Add(EventName.Window3DHide, Window3DHide);
		EventDispatcher.Add(EventName.WindowShow, WindowShow);
		EventDispatcher.Add(EventName.CubeInterfaceShow, CubeInterfaceShow);

		//activate google autocomplete
		GoogleMapAutocomplete.Init(this);
	}

	void MainInit()
	{
		EventDispatcher.SendEvent(EventName.SplitterOff);

		EventDispatcher.SendEvent(EventName.WindowShow, "Page_BG");
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_BG");
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_Login", 1f);

		// Copies the built-in head's model parts into Face and SynthMain. Both components must
		// exist in the scene, since each lookup is used without a null check.
		FindObjectOfType<Face>().faceModel = this.head;
		FindObjectOfType<Face>().faceMesh = this.head.GetComponent<SynthModel>().mesh.gameObject;

		FindObjectOfType<SynthMain>().modelFBX = this.head.GetComponent<SynthModel>().mesh;
		FindObjectOfType<SynthMain>().defaultAnim = this.head.GetComponent<SynthModel>().defaultAnim;
		FindObjectOfType<SynthMain>().synthHead = this.head.GetComponent<SynthModel>().synthHead;
		FindObjectOfType<SynthMain>().synthEyes = this.head.GetComponent<SynthModel>().synthEyes;

		Screen.fullScreen = false;
	}

	void Start()
	{
		StartCoroutine(CheckConfig());
	}

	IEnumerator CheckConfig()
	{
		// The random id makes each request URL different.
		WWW www = new WWW("http://test.example/version.html?id=" + UnityEngine.Random.Range(1, 10000));

		yield return www;

		if (www.error != null)
		{
			EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, "Ошибка доступа к конфигурационному файлу", new Action(Exit));
		}
		else
		{
			CheckConfig(www.text);
		}
	}

	void CheckConfig(string text)
	{
		// Takes the text from the first "{" to the first "}" after it, inclusive. "<p>{...}</p>"
		// yields "{...}", and a page with no "{" is scanned from its start. Only flat JSON
		// survives, since a nested object is cut at its first "}".
		string json = text.Substring(Math.Max(text.IndexOf("{"), 0));
		json = json.Substring(0, json.IndexOf("}") + 1);

		DC_StartConfig config = DataClass.ToObject<DC_StartConfig>(json);

		if (config == null)
		{
			EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, "Ошибка конфигурационного файла", new Action(Exit));
		}
		else
		{
			// A non-empty message from the server is shown and closing it quits, which blocks
			// start-up.
			if (config.message != string.Empty)
			{
				DebugLog.Write(DebugLogType.None, "startConfig.message " + config.message);
				EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, config.message, new Action(Exit));
			}
			else
			{
				DebugLog.Write(DebugLogType.None, "startConfig.client_version_android " + config.client_version_android);

				// The server version, with "ver " in front, must equal the FPS component's ver
				// text exactly; a mismatch shows the update prompt whose action is Exit2.
				if (("ver " + config.client_version_android) != FindObjectOfType<FPS>().ver)
				{
					EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, "Требуется обновить версию клиента", new Action(Exit2));
				}
				else
				{
					MainInit();
				}
			}
		}
	}

	private void Exit()
	{
		Application.Quit();
	}

	private void Exit2()
	{
		// Opens the store page before quitting.
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
		Application.Quit();
	}

	IEnumerator LoadWWWHead()
	{
		// Downloads the head bundle, keeps its bytes through FileSaver and builds the head. After
		// a 2 second wait it hides loading and shows the login page.
		WWW request = new WWW("https://update.example/update/res3d/Woman_AndroidV2.unity3d");
		yield return request;
		FileSaver.SaveMainHead(request.bytes);
		CreateHead(request.assetBundle, "Woman 1 Lite Tatu");

		yield return new WaitForSeconds(2f);

		EventDispatcher.SendEvent(EventName.LoadingHide);
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_Login", 1f);
	}

	IEnumerator LoadHead(string filePath, string headName)
	{
		AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(filePath);
		yield return request;
		CreateHead(request.assetBundle, headName);

		yield return new WaitForSeconds(2f);
	}

	void CreateHead(AssetBundle assets, string headName)
	{
		RomanStaticInfo.ErrorLog("CreateHead");

		// Picks the first asset whose name equals headName exactly; headName must match an asset,
		// since go.name is read without a check.
		GameObject[] list = assets.LoadAllAssets<GameObject>();
		GameObject go = null;

		foreach (GameObject prefObject in list)
		{
			RomanStaticInfo.ErrorLog("---- name [" + prefObject.name + "]");

			if (prefObject.name == headName)
			{
				go = prefObject;
				break;
			}
		}

		DebugLog.Write(go.name);

		GameObject model = Instantiate(go);

		// Reset local transform places the model exactly on the targetHead anchor.
		model.transform.parent = targetHead;
		model.transform.localPosition = Vector3.zero;
		model.transform.localRotation = Quaternion.identity;
		model.transform.localScale = Vector3.one;

		FindObjectOfType<Face>().faceModel = model;
		FindObjectOfType<Face>().faceMesh = model.GetComponent<SynthModel>().mesh.gameObject;

		FindObjectOfType<SynthMain>().modelFBX = model.GetComponent<SynthModel>().mesh;
		FindObjectOfType<SynthMain>().defaultAnim = model.GetComponent<SynthModel>().defaultAnim;
		FindObjectOfType<SynthMain>().synthHead = model.GetComponent<SynthModel>().synthHead;
		FindObjectOfType<SynthMain>().synthEyes = model.GetComponent<SynthModel>().synthEyes;

		DebugLog.Write(DebugLogType.Connect, "1.2", "Загрузка головы (" + headName + ")", "End");
	}

	void CubeShow()
	{
		// The Contains check keeps the marker from being added twice.
		if (cube_face.Contains("cube") == false)
			cube_face += "cube";
	}

	void CubeHide()
	{
		cube_face = cube_face.Replace("cube", string.Empty);
	}

	void FaceShow()
	{
		if (cube_face.Contains("face") == false)
			cube_face += "face";
	}

	void FaceHide()
	{
		cube_face = cube_face.Replace("face", string.Empty);
	}

	void Window3DShow(object[] args)
	{
		window3DName = (string)args[0];
	}

	void Window3DHide(object[] args)
	{
		window3DName = string.Empty;
	}

	void WindowShow(object[] args)
	{
		windowName = (string)args[0];
	}

	void CubeInterfaceShow(object[] args)
	{
		cubeInterfaceName = (string)args[0];
	}

	/// <summary>
	/// Counts down every frame; a positive value means the back key was pressed less than 0.5 s
	/// ago.
	/// </summary>
	float timerExit = 0;

	void Update()
	{
		timerExit -= Time.deltaTime;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Back presses are ignored while the loading screen holds.
			if (UILoading.hold)
				return;

			// First press sends ButtonBackSelect and opens a 0.5 s window. A second press inside
			// it, with no UIPage_BG callbacks pending, opens the face menu if the bottom menu
			// exists.
			if (timerExit <= 0)
			{
				EventDispatcher.SendEvent(EventName.ButtonBackSelect);
				timerExit = 0.5f;
				return;
			}
			else
			{
				if (UIPage_BG.callBacks.Count == 0)
				{
					if (FindObjectOfType<UIPage_3D_BottomMenu>() != null)
						FindObjectOfType<UIPage_3D_BottomMenu>().Menu_Face();
				}
			}
		}

		// Forces windowed mode on every frame, so any other change lasts at most one frame.
		Screen.fullScreen = false;
	}

	public static void GoToLogin()
	{
		// Destroys any existing login page object before MainController takes over.
		UIPage_3D_Login lg = FindObjectOfType<UIPage_3D_Login>();
		if (lg != null)
		{
			Destroy(lg.gameObject);
		}

		MainController.GoToLogin();
	}

	void LogFileAdd(object[] args)
	{
		string str = (string)args[0];

		try
		{
			// Only ROOT or DEVELOPER users write to the relative file log.txt, one line per call
			// ending in CRLF. Any exception is caught, so logging never stops the sender.
			if (UserData.GetAccess(LevelAccess.ROOT) || UserData.GetAccess(LevelAccess.DEVELOPER))
			{
				File.AppendAllText("log.txt", str + "\r\n");
			}
		}
		catch (Exception ex) { }
	}

	void CaptureLog(string condition, string stacktrace, LogType type)
	{
	}
}

/// <summary>
/// These defaults are what a first start saves, since Awake stores a new instance when no JSON
/// exists; each min/max pair defaults to 0.01 and 1.
/// </summary>
public class DC_Setting
{
	/// <summary>
	/// частота фонем звука укзается в размере от 30% до 100% 
	/// </summary>
	public float valuePhonemes = 0.8f;

	/// <summary>
	/// громкость звука или размер простоты выводимой фразы
	/// </summary>
	public float valueEmos = 0.4f;

	/// <summary>
	/// значения задержки между словом и местоимением
	/// </summary>
	public float pause_1_min = 0.01f;
	public float pause_1_max = 1f;

	/// <summary>
	/// значения задержки между словом и глаголом
	/// </summary>
	public float pause_2_min = 0.01f;
	public float pause_2_max = 1f;

	/// <summary>
	/// значения задержки между фразами
	/// </summary>
	public float pause_3_min = 0.01f;
	public float pause_3_max = 1f;

	/// <summary>
	/// значения громкости
	/// </summary>
	public float volume_min = 0.01f;
	public float volume_max = 1f;
}

public class DC_UserStatistic
{
	public int number;
	public List<DC_UserStatisticItem> statistics;

	/// <summary>
	/// Linear search for the first entry with an exactly equal root, or null; statistics must be
	/// non-null.
	/// </summary>
	public DC_UserStatisticItem GetItemByRoot(string root)
	{
		foreach (DC_UserStatisticItem it in statistics)
		{
			if (it.root == root)
				return it;
		}

		return null;
	}
}

public class DC_UserStatisticItem
{
	public string root;
	public int root_id;
	public int freq;
	public float weight;
}

public class DC_Config
{
	public string modelName;
	public List<DC_ConfigReplace> replase;
}

public class DC_ConfigReplace
{
	public string from;
	public string to;
}

/// <summary>
/// Parsed from the remote version page. A non-empty message blocks start-up, and
/// client_version_android is the value checked against the running client.
/// </summary>
public class DC_StartConfig
{
	public string client_version_win;
	public string client_version_android;
	public string message;
}
