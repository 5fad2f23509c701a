/*
 * Runs the login page. Awake loads the saved login, password, flags and server from PlayerPrefs,
 * and Start fills the fields; with auto-connect on, Start sends the login half a second later.
 * LoginSend checks the fields, saves them back and raises LoginSend with the server, login and
 * password. The static isNoFirstLoad flag lets the window's show-end auto-login run only before
 * the first send. Tab and Enter in Update move through the fields in tabObjs, and Enter on the
 * last field logs in.
 */
using System.Collections.Generic;
using Caltevex;
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class UIPage_3D_Login : MonoBehaviour
{
	/// <summary>
	/// Static, so it outlives page instances: after any send, a later login page skips
	/// CheckAutologin's auto-login.
	/// </summary>
	private static bool isNoFirstLoad = false;

	public string title;
	public UIInputField labelLogin;
	public UIInputField labelPass;
	public UIInputField labelIP;
	public UICheckbox togglePassword;
	public UICheckbox toggleAutoConnect;
	public string server;
	public string login;
	public string pass;
	public int savePass;
	public int autoConnect;

	private UIWindow window = null;

	public List<GameObject> hideObjs;

	public List<GameObject> tabObjs;

	void Awake()
	{
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
		window.callShowEnd = CheckAutologin;

		EventDispatcher.Add(EventName.LoginShow, Show);
		EventDispatcher.Add(EventName.LoginHide, Hide);


		EventDispatcher.SendEvent(EventName.Window3DHide, "Page_3D_BottomMenu");

		labelIP.gameObject.SetActive(false);


		// Внимание обязательный флаг!
		PlayerPrefs.SetInt("privacy_policy", 1);
		PlayerPrefs.Save();

		FindObjectOfType<UIPage_3D_BG>().labelTitle.gameObject.SetActive(false);

		login = PlayerPrefs.GetString("login_login", string.Empty);
		pass = PlayerPrefs.GetString("login_pass", string.Empty);
		savePass = PlayerPrefs.GetInt("login_savePass", 0);
		autoConnect = PlayerPrefs.GetInt("login_autoConnect", 0);

		// The built-in server is used only when no login_server key exists; a saved empty string
		// is kept as it is.
		labelIP.text = PlayerPrefs.GetString("login_server", "serv2.caltevex.example");
	}

	void Start()
	{
		// Keeps a single login page: if the search returns another instance, this one destroys
		// itself before it touches the fields.
		if(FindObjectOfType<UIPage_3D_Login>().GetHashCode() != GetHashCode())
		{
			Destroy(gameObject);
			return;
		}

		login = login.ToLower();
		labelLogin.text = login;

		if (autoConnect == 1)
		{
			labelPass.text = pass;

			StartCoroutine(StartLoginSend());
		}
		else
		{
			labelPass.text = string.Empty;
		}

		EventDispatcher.SendEvent(EventName.LoadingHide);
	}

	private IEnumerator StartLoginSend()
	{
		yield return new WaitForSeconds(.5f);
		LoginSend();
	}

	public void Show(object[] args)
	{
		Login.from_login = true;

		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		EventDispatcher.SendEvent(EventName.SplitterOff);
		EventDispatcher.SendEvent(EventName.SoundPlay, "Intro");

		window.IsOpen(true, args);

		if (autoConnect == 0)
		{
			foreach (GameObject item in hideObjs)
			{
				// With auto-connect off, these objects are shown only for ROOT or DEVELOPER
				// access; with it on, their state is left unchanged.
				item.SetActive(UserData.GetAccess(LevelAccess.ROOT) || UserData.GetAccess(LevelAccess.DEVELOPER));
			}
		}
	}

	public void Hide(object[] args)
	{
		window.IsOpen(false, args);

	}

	private void CheckAutologin()
	{
		if (toggleAutoConnect.check && !isNoFirstLoad)
		{
			LoginSend();
		}
	}

	private void Remove()
	{
		Destroy(gameObject);
	}




	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Tab))
		{
			EventSystem eventSystem = EventSystem.current;

			GameObject go = eventSystem.currentSelectedGameObject;

			// The selection lands on a field's child skin object, so its parent is compared with
			// the entries of tabObjs. Example: with three fields, Tab on the third wraps to the
			// first; a selection that is not in the list does nothing.
			if(go != null)
				go = go.transform.parent.gameObject;

			int i = 0;

			for (; i < tabObjs.Count; i++)
			{
				GameObject item = tabObjs[i];

				if (item == go)
				{
					if (i == tabObjs.Count - 1)
					{
						eventSystem.SetSelectedGameObject(tabObjs[0].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(eventSystem));
					}
					else
					{
						eventSystem.SetSelectedGameObject(tabObjs[i + 1].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(eventSystem));
					}

					break;
				}
			}
		}

		if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
		{
			EventSystem eventSystem = EventSystem.current;

			GameObject go = eventSystem.currentSelectedGameObject;

			if(go != null)
				go = go.transform.parent.gameObject;
			else
			{
				// Enter with nothing selected logs in at once; on the last field it also logs in,
				// and on any other field it moves to the next one.
				LoginSend();
				return;
			}

			int i = 0;

			for (; i < tabObjs.Count; i++)
			{
				GameObject item = tabObjs[i];

				if (item == go)
				{
					if (i == tabObjs.Count - 1)
					{
						LoginSend();
					}
					else
					{
						eventSystem.SetSelectedGameObject(tabObjs[i + 1].GetComponent<UIInputField>().skin.gameObject, new BaseEventData(eventSystem));
					}

					break;
				}
			}


		}
	}


	public void ShowIP()
	{
		labelIP.gameObject.SetActive(true);
	}

	public void LoginSend()
	{
		// No login is sent while the password-recovery page is open.
		if (UIPage_3D_PassRecover.showed)
		{
			return;
		}

		isNoFirstLoad = true;



		EventDispatcher.SendEvent(EventName.LoadingErrorHide);

		labelLogin.text = labelLogin.text.ToLower();
		login = labelLogin.text;

		login = login.ToLower();

		pass = labelPass.text;
		if (login == string.Empty)
		{
			EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, "Нет логина");
			return;
		}

		if (pass == string.Empty)
		{
			EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, "Нет пароля");
			return;
		}

		EventDispatcher.SendEvent(EventName.LoadingShow);

		// The server is replaced only by non-empty field text, while login_server stores the field
		// text in either case.
		if (labelIP.text != string.Empty)
		{
			server = labelIP.text;
		}

		PlayerPrefs.SetString("login_server", labelIP.text);
		PlayerPrefs.SetString("login_login", login);
		// The password is kept when savePass, autoConnect or the auto-connect checkbox asks for
		// it; otherwise its key is deleted. autoConnect itself is not written back here.
		if (savePass == 1 || autoConnect == 1 || toggleAutoConnect.check)
			PlayerPrefs.SetString("login_pass", pass);
		else
			PlayerPrefs.DeleteKey("login_pass");
		PlayerPrefs.SetInt("login_savePass", savePass);
		PlayerPrefs.Save();

		// The log shows the server and login but masks the password.
		DebugLog.Write(DebugLogType.Connect, "2", "Отправка данных для подключения", server + "|" + login + "|" + "***");
		EventDispatcher.SendEvent(EventName.LoginSend, server, login, pass);

		Login.from_login = true;

		EventDispatcher.SendEvent(EventName.SoundPlay, "Loading");
	}

	public void Register()
	{
		EventDispatcher.SendEvent(EventName.Window3DHide, name);

		server = labelIP.text;
		server = server.ToLower();
		// Register and PasswordRecover hand the lower-cased field text to Login.server before they
		// open their pages.
		Login.server = server;
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_Register", 0.5f, "local");

	}


	public void Exit()
	{
		EventDispatcher.SendEvent(EventName.LoginHide);

		StartCoroutine(Quit());
	}
	
	private IEnumerator Quit()
	{
		yield return new WaitForSeconds(0.4f);
		Application.Quit();
        Server server = FindObjectOfType<Server>();
        if (server)
            server.Close();
	}

	public void PasswordRecover()
	{
		Login.server = labelIP.text.ToLower();
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_PassRecover", 0);

	}
}
