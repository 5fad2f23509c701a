/*
 * Drives the connection sequence as a three-stage state machine: socket server, then login, then
 * XMPP. Handlers registered in Awake set the three status fields and usually call CheckConnects.
 * CheckConnects starts the next stage or raises ConnectSuccess. A server error leads to
 * downloading a remote config, which decides between three outcomes: show a message and quit, ask
 * for a client update, or tear down both connections and retry after five seconds. The static
 * waitConnect flag stops repeated error handling while a retry is pending.
 */
using UnityEngine;
using System.Collections;
using Caltevex;

public class ConnectManager : MonoBehaviour
{
	/// <summary>
	/// CheckConnects reads these stage states. A stage is only started once every earlier stage
	/// reports Success.
	/// </summary>
	public ConnectStatus statusServer = ConnectStatus.None;
	public ConnectStatus statusLogin = ConnectStatus.None;
	public ConnectStatus statusXMPP = ConnectStatus.None;

	/// <summary>
	/// MainInit sets this while a delayed retry is scheduled, and ReConnect clears it. While it is
	/// set, ConnectError returns at once, so further server errors start no second config check.
	/// </summary>
	public static bool waitConnect = false;
    /// <summary>
    /// Guards LogOut against being re-entered while its disconnect events are being dispatched.
    /// </summary>
    bool logOut;

	void Awake()
	{
		EventDispatcher.Add(EventName.ConnectStart, ConnectStart);
		EventDispatcher.Add(EventName.LoginStart, LoginStart);
		EventDispatcher.Add(EventName.LoginSuccess, LoginSuccess);
		EventDispatcher.Add(EventName.LoginError, LoginError);

		EventDispatcher.Add(EventName.ServerConnect, ServerConnect);
		EventDispatcher.Add(EventName.ServerConnected, ServerConnected);
		EventDispatcher.Add(EventName.ServerConnectError, ServerConnectError);
		EventDispatcher.Add(EventName.ServerDisconnected, ServerDisconnected);

		EventDispatcher.Add(EventName.XMPPConnect, XMPPConnect);
		EventDispatcher.Add(EventName.XMPPConnected, XMPPConnected);
		EventDispatcher.Add(EventName.XMPPConnectError, XMPPConnectError);
		EventDispatcher.Add(EventName.XMPPDisconnected, XMPPDisconnected);
        
	    EventDispatcher.Add(EventName.LogOut, LogOut);
	}

    void ConnectStart()
	{
	    // Clears the disconnect flag so ServerSocket.Update reports socket errors again.
	    // CheckConnects then resumes from whatever stage the statuses describe.
	    Main.isDisconnect = false;
        DebugLog.Write(DebugLogType.Connect, new object[] { "3", "Инициализация сервера из ConnectStart", Login.server });
		CheckConnects();
	}

	void ServerConnect()
	{
		// Also runs when CheckConnects or ReConnect raise ServerConnect themselves. Marking the
		// stage busy makes CheckConnects wait instead of connecting twice.
		statusServer = ConnectStatus.Connecting;
	}

	void ServerConnected()
	{
		statusServer = ConnectStatus.Success;
		DebugLog.Write(DebugLogType.Connect, new object[] { "-", "Server подключен", string.Empty });
	}

	void ServerConnectError(object[] args)
    {
		// args[0] is the error text recorded by ServerSocket. With the server at Error,
		// CheckConnects goes to ConnectError.
		statusServer = ConnectStatus.Error;
		string errorText = (string)args[0];
		DebugLog.Write(DebugLogType.Connect, new object[] { "Server Error", errorText, string.Empty });

		CheckConnects();
	}

	void ServerDisconnected()
	{
		// Returns the server stage to None, so the next CheckConnects call opens a new connection.
		statusServer = ConnectStatus.None;
		DebugLog.Write(DebugLogType.Connect, new object[] { "-", "Server отключен", string.Empty });
	}

	void LoginStart()
	{
		statusLogin = ConnectStatus.Connecting;
	}

	void LoginSuccess()
	{
		statusLogin = ConnectStatus.Success;
		CheckConnects();
	}

    void LoginError()
    {
        // With the server up, a login Error makes CheckConnects raise ServerDisconnect instead of
        // retrying.
        statusLogin = ConnectStatus.Error;
        CheckConnects();
    }

	void XMPPConnect()
	{
	}

	void XMPPConnected()
    {
		// Once XMPP is up, CheckConnects finds all three stages at Success and raises
		// ConnectSuccess.
		statusXMPP = ConnectStatus.Success;
		DebugLog.Write(DebugLogType.Connect, new object[] { "-", "XMPP подключен", string.Empty });
		CheckConnects();
	}

	void XMPPConnectError()
    {
		// CheckConnects has no action for an XMPP Error, so the sequence stays here until some
		// status changes.
		statusXMPP = ConnectStatus.Error;
		CheckConnects();
	}

	void XMPPDisconnected()
	{
		// Resetting to None lets a later CheckConnects call, with server and login at Success,
		// start XMPP again.
		statusXMPP = ConnectStatus.None;
		DebugLog.Write(DebugLogType.Connect, new object[] { "-", "XMPP отключен", string.Empty });
	}

	/// <summary>
	/// Advances at most one stage per call: None starts that stage, Connecting waits for its result
	/// event, and Success moves on to the next stage. Example: server Success, login Success and
	/// XMPP None give XMPP Connecting plus an XMPPConnect event. A later XMPPConnected call then
	/// finds all three at Success and raises ConnectSuccess.
	/// </summary>
	void CheckConnects()
    {
		switch (statusServer)
		{
			case ConnectStatus.None:
				// Login goes back to None because a new socket brings a new authorization exchange
				// (Server.ServerConnect clears its authorization state).
				statusServer = ConnectStatus.Connecting;
				statusLogin = ConnectStatus.None;
				EventDispatcher.SendEvent(EventName.ServerConnect, new object[] { Login.server });
			break;

			case ConnectStatus.Connecting:
			break;

			case ConnectStatus.Success:
				switch (statusLogin)
                {
					// None and Connecting both wait here. The login is started by the server's
					// authorization line through LoginAuthorization, not from this method.
					case ConnectStatus.None:
					break;

					case ConnectStatus.Connecting:
					break;

					case ConnectStatus.Success:
						switch (statusXMPP)
                        {
							case ConnectStatus.None:
								statusXMPP = ConnectStatus.Connecting;
								EventDispatcher.SendEvent(EventName.XMPPConnect, new object[] { });
							break;

							case ConnectStatus.Connecting:
							break;

                            case ConnectStatus.Success:
                                EventDispatcher.SendEvent(EventName.ConnectSuccess, new object[]{});
                                                        break;

							case ConnectStatus.Error:
							break;

						}
						break;

					case ConnectStatus.Error:
					    EventDispatcher.SendEvent(EventName.ServerDisconnect, new object[] { });
						break;

				}
				break;

			case ConnectStatus.Error:
				ConnectError();
				break;

		}
    }

    void ConnectError()
    {
        // Returns at once while a retry is scheduled. Otherwise it hides the loading indicator and
        // fetches the remote config before deciding what to do.
        if (waitConnect) return;
        EventDispatcher.SendEvent(EventName.LoadingHide, new object[] { });
        StartCoroutine(CheckConfig());
    }

    void ConnectSuccess()
    {
        waitConnect = false;
        EventDispatcher.SendEvent(EventName.ConnectSuccess, new object[]{});
    }

    IEnumerator TryConnect()
    {
        // MainInit starts this coroutine; it pauses five seconds before reconnecting.
        yield return new WaitForSeconds(5);
        ReConnect();
    }

	void ReConnect()
	{
        // Clears waitConnect so a failure of this attempt can reach ConnectError again. Raises
        // ServerConnect directly rather than going through CheckConnects.
        waitConnect = false;
        DebugLog.Write(DebugLogType.Connect, new object[] { "3", "Инициализация сервера из ReConnect", Login.server });
        EventDispatcher.SendEvent(EventName.ServerConnect, new object[] { Login.server });
	}

    void LogOut()
    {
        if (logOut) return;
        logOut = true;
        DebugLog.Write(DebugLogType.Connect, new object[] { "LogOut", "Выход из системы", string.Empty });
        // Setting Main.isDisconnect first keeps ServerSocket.Update from reporting the closing
        // socket as an error. Auto-connect is turned off for the session and in PlayerPrefs, so
        // the next launch does not log in automatically.
        Main.isDisconnect = true;
        Main.isAutoConnect = false;
        PlayerPrefs.SetInt("login_autoConnect", 0);
        EventDispatcher.SendEvent(EventName.XMPPDisconnect, new object[] { });
        EventDispatcher.SendEvent(EventName.ServerDisconnect, new object[] { });
        statusLogin = ConnectStatus.None;
        Main.GoToLogin();
        logOut = false;
    }

    IEnumerator CheckConfig()
    {
        // Adds a random id from 1 to 9999 (Random.Range excludes its int maximum) to the request.
        WWW config = new WWW("http://test.app.example/version.html?id=" + Random.Range(1, 10000));
        yield return config;

        // A failed download does not stop the app; it falls back to MainInit and retries the
        // connection.
        if (config.error == null)
        {
            CheckConfig(config.text);
        }
        else
        {
            MainInit();
        }
    }
    void CheckConfig(string text)
    {
        // Keeps the text from the first '{' through the next '}', so x{"a":1}y becomes {"a":1}.
        // Text without '{' makes IndexOf return -1 and Substring throw.
        string txt = text.Substring(text.IndexOf("{"));
        txt = txt.Remove(txt.IndexOf("}") + 1);
        DC_StartConfig startConfig = DataClass.ToObject<DC_StartConfig>(txt);

        // Three outcomes: an unreadable config or a non-empty message ends with Exit, a version
        // mismatch ends with Exit2, and anything else retries through MainInit.
        if (startConfig == null)
        {
            EventDispatcher.SendEvent(EventName.WindowModalShow, new object[] { WindowName.MODAL_MESSAGE, 0, "Ошибка конфигурационного файла", new System.Action(Exit) });
        }
        else if(startConfig.message != string.Empty)
        {
            DebugLog.Write(DebugLogType.None, new object[] { "startConfig.message " + startConfig.message });
            EventDispatcher.SendEvent(EventName.WindowModalShow, new object[] { WindowName.MODAL_MESSAGE, 0, startConfig.message, new System.Action(Exit) });
            // Alongside the message, the connect-error display is hidden.
            EventDispatcher.SendEvent(EventName.ConnectErrorHide, new object[] { });
        }
        else
        {
            DebugLog.Write(DebugLogType.None, new object[] { "startConfig.client_version_android " + startConfig.client_version_android });
            // The FPS component's ver text must equal "ver " followed by the config's Android
            // version exactly; any difference offers the update action.
            if ("ver " + startConfig.client_version_android != FindObjectOfType<FPS>().ver)
            {
                EventDispatcher.SendEvent(EventName.WindowModalShow, new object[] { WindowName.MODAL_MESSAGE, 0, "Требуется обновить версию клиента", new System.Action(Exit2) });
            }
            else
            {
                MainInit();
            }
        }
    }

    void Exit()
    {
        Application.Quit();
    }

    void Exit2()
    {
        // Opens the app's store page before quitting.
        Application.OpenURL("https://play.google.com/store/apps/details?id=org.caltevex.CalteVex");
        Application.Quit();
    }
    void MainInit()
    {
        // Marks a retry as pending, asks both connections to close, clears the login stage and
        // schedules TryConnect. ServerDisconnect makes Server close the socket on a later frame,
        // which raises ServerDisconnected and resets statusServer.
        waitConnect = true;
        EventDispatcher.SendEvent(EventName.ConnectError, new object[] { });
        EventDispatcher.SendEvent(EventName.XMPPDisconnect, new object[] { });
        EventDispatcher.SendEvent(EventName.ServerDisconnect, new object[] { });
        statusLogin = ConnectStatus.None;
        StartCoroutine(TryConnect());
    }
}
