/*
 * Holds the session credentials in static fields and runs the login exchange. LoginSend stores
 * server, login and password and raises ConnectStart. When the socket delivers its authorization
 * string, LoginAuthorization sends the login and then a double MD5 response on staggered delays.
 * UserAccessLevel finishes the login, first sending a pending password-recovery job if there is
 * one, then raises LoginSuccess. The class also turns login errors into messages and sends
 * registration requests over HTTPS, showing the reply in a modal window.
 */
using UnityEngine;
using System.Collections;
using System;
using Caltevex;
using System.IO;
using UnityEngine.Purchasing;

public class Login : MonoBehaviour
{
    /// <summary>
    /// LoginSend sets this. It is used as the socket host, as the part after '@' in user_id, and as
    /// the host of local registration.
    /// </summary>
    public static string server;
    public static string user_suffix = "release.app.example";
    
    /// <summary>
    /// Example: login "ann" and server "host" give "ann@host".
    /// </summary>
    public static string user_id { get { return login + "@" + server; } }

    public static string[] accessLevel;

    public static string login, pass, authMD5;
    public static bool from_login;

    /// <summary>
    /// True when the server name contains dev in any letter case. Reading it before server is set
    /// throws.
    /// </summary>
    public static bool isDevServer
    {
        get { return server.ToLower().IndexOf("dev") > -1;  }  
    }

    void Start()
    {
    }

    void Awake()
    {
        EventDispatcher.SendEvent(EventName.SoundPlay, new object[]{"WinOpen"});

        EventDispatcher.Add(EventName.LoginSend, LoginSend);
        EventDispatcher.Add(EventName.LoginError, LoginError);
        EventDispatcher.Add(EventName.LoginAuthorization, LoginAuthorization);
        EventDispatcher.Add(EventName.UserAccessLevel, UserAccessLevel);
        EventDispatcher.Add(EventName.RegisterLocal, RegisterLocal);
        EventDispatcher.Add(EventName.RegisterVK, RegisterVK);

        EventDispatcher.Add(EventName.JobResult, JobResult);

        EventDispatcher.SendEvent(EventName.ShowTopMenuButton, new object[]{false});
    }

    void LoginSend(object[] args)
    {
        EventDispatcher.SendEvent(EventName.SoundPlay, new object[]{"Click"});

        // Arguments are server, login and password, in that order.
        server = (string)args[0];
        login = (string)args[1];
        pass = (string)args[2];

        // user_suffix keeps its value unless it is empty, in which case it takes the server name.
        user_suffix = user_suffix == string.Empty ? server : user_suffix;

        // Without a login and a server nothing is started, though the fields above already hold
        // the new values. An empty password does not stop the attempt.
        if (login == string.Empty || server == string.Empty) return;

        EventDispatcher.SendEvent(EventName.ConnectStart, new object[] { });
    }

    void LoginError(object[] args)
    {
        // Later matches overwrite earlier ones: a reply containing both "Not found user" and "not
        // active" shows the inactive-user text. A reply matching none shows the generic error.
        string param = (string)args[0];
        string error = "Ошибка";
        if (param.Contains("Not found user")) error = "Неверный логин";
        if (param.Contains("Incorrect user")) error = "Неверный пароль";
        if (param.Contains("not active")) error = "Неактивный пользователь";
        EventDispatcher.SendEvent(EventName.WindowModalShow, new object[] { WindowName.MODAL_MESSAGE, 0, error });
    }


    void LoginAuthorization()
    {
        // Both coroutines start together; their 0.5 s and 1 s delays send the login before the
        // hash.
        StartCoroutine(SendLogin());
        StartCoroutine(SendMD5());
    }

    IEnumerator SendLogin()
    {
        yield return new WaitForSeconds(0.5f);
        // LoginStart moves ConnectManager's login stage to Connecting.
        EventDispatcher.SendEvent(EventName.LoginStart, new object[]{});

        DebugLog.Write(DebugLogType.Connect, new object[] { "6", "Отправка логина", login });
        Server.Send(login, "Логин");
    }

    IEnumerator SendMD5()
    {
        yield return new WaitForSeconds(1f);

        // The response is the MD5 of the server's authorization string followed by the MD5 of the
        // password. It therefore differs with each connection's authorization string.
        string passMD5 = Lib.CalculateMD5Hash(pass);
        authMD5 = Lib.CalculateMD5Hash(Server.authorizationString + passMD5);

        DebugLog.Write(DebugLogType.Connect, new object[] { "7", "Отправка MD5", authMD5 });
        Server.Send(authMD5, "MD5");
    }

    void JobResult(object[] args)
    {
        DC_Job job = (DC_Job)args[0];
        // Acts only on a completed password update. The recovery page's credentials become the
        // current ones, and the new password is stored for later logins.
        if (job.method.agentName == Agent.OPENFIRE_PLUGIN_AGENT && job.method.name == Method.UPDATE_USER_PASSWORD)
        {
            login = UIPage_3D_PassRecover.login;
            pass = UIPage_3D_PassRecover.pass;
            PlayerPrefs.SetString("login_pass", pass); PlayerPrefs.Save();

            EventDispatcher.SendEvent(EventName.WindowHide, new object[] {"Page_PassChange"});
            EventDispatcher.SendEvent(EventName.WindowModalShow, new object[] { WindowName.MODAL_MESSAGE, 0, "Пароль изменён" });
        }
    }

    void UserAccessLevel()
    {
        DebugLog.Write(DebugLogType.Connect, new object[] { "8", "Получен уровень доступа", UserData.accessLevel });

        // The comma-separated access level text is parsed by Lib.ParseStr.
        accessLevel = Lib.ParseStr(UserData.accessLevel, ",");

        // Root and developer users get a log.txt created in the parent of the data folder. Any
        // failure there is ignored.
        if (UserData.GetAccess(LevelAccess.ROOT) || UserData.GetAccess(LevelAccess.DEVELOPER))
        {
            try
            {
                File.CreateText(Application.dataPath + "/../log.txt");
            }
            catch (Exception exc)
            {}
        }

        //востановление пароля
	    if (UIPage_3D_PassRecover.code != null && UIPage_3D_PassRecover.code.Length > 0)
	    {
		    // A pending recovery code means the password update goes out as a job before the login
		    // completes.
		    DebugLog.Write(DebugLogType.Connect, new object[] {"8.1", "Отправляем запрос на востановление пароля", UIPage_3D_PassRecover.login});

		    // The job uid is the agent uid, a dot and the incremented counter: agent uid "7" with
		    // counter 2 gives "7.3".
		    Server.sourceJobUid++;
		    string jobUid = Server.sourceAgentUid + "." + Server.sourceJobUid;
            // Backslashes are escaped before quotes, so the backslashes added for quotes are not
            // doubled: a"b becomes a\"b.
            string message = "{\"jsonBody\" : {\"callMethod\" : \"ANISOCHRONOUS\",\"sourceTimeStart\" : \"2016-03-25-14:23:09.818\",\"sourceTimeEnd\" : \"2000-01-01 00:00:00.000\",\"clientUid\" : \"" + Server.sourceAgentUid + "\",\"method\" : {\"args\" : [{\"name\" : \"inputData\",\"type\" : \"STRING\",\"value\" : \"" + UIPage_3D_PassRecover.pass.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"    }   ],\"argument\" : \"\",\"roles\" : [],\"name\" : \"updateUserPassword\",\"agentName\" : \"OpenfirePluginAgent\",\"fullName\" : \"OpenfirePluginAgent.updateUserPassword\",\"description\" : \"\",\"returnType\" : \"STRING\"},  \"targetTimeStart\" : \"2000-01-01 00:00:00.000\",\"busTimeStart\" : \"2000-01-01 00:00:00.000\",\"login\" : \"" + UIPage_3D_PassRecover.login.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\"sourceAgentUid\" : \"\",\"targetAgentUid\" : \"\",\"result\" : \"\",\"uid\" : \"" + jobUid + "\",\"errorString\" : \"\",\"sourceJobUid\" : \"\",\"busTimeSend\" : \"2000-01-01 00:00:00.000\",\"targetJobUid\" : \"\",\"busTimeEnd\" : \"2000-01-01 00:00:00.000\",\"status\" : \"SET\",\"targetTimeEnd\" : \"2000-01-01 00:00:00.000\"}, \"jsonType\" : \"job\"}";
            Server.Send(message, "OpenfirePluginAgent.updateUserPassword");

            // Clearing the code means the update is sent only once.
            UIPage_3D_PassRecover.code = null;
	    }

        DebugLog.Write(DebugLogType.Connect, new object[] { "9", "Залогирование к серверу завершено", login });

        // Completes ConnectManager's login stage and enables auto-connect for later launches.
        EventDispatcher.SendEvent(EventName.LoginSuccess, new object[]{});
        PlayerPrefs.SetInt("login_autoConnect", 1);
    }
    
    void RegisterLocal(object[] args)
    {
        DC_RegisterLocal registerLocal = (DC_RegisterLocal) args[0];

        string jsonData = DataClass.ToJson(registerLocal);
        // Percent-encoding lets the JSON travel as the newRegistration query value.
        jsonData = Uri.EscapeDataString(jsonData);

        string request = "https://" + server + ":9091/plugins/caltevexRegistration/registration?newRegistration=" + jsonData;

        RomanStaticInfo.ErrorLog("Try to register in " + server);
        // Only the part before '?' is logged, which leaves the registration data out of the log.
        Debug.LogError("Call Register " + request.Remove(request.IndexOf('?')));
        StartCoroutine(SendReg(request));
    }

    void RegisterVK(object[] args)
    {
        DC_RegisterVK registerVK = (DC_RegisterVK) args[0];

        string jsonData = DataClass.ToJson(registerVK);
        jsonData = Uri.EscapeDataString(jsonData);

        string request = "https://debug.app.example:9091/plugins/caltevexRegistration/registration?newRegistration=" + jsonData;

        Debug.LogError("Call Register " + request.Remove(request.IndexOf('?')));
        StartCoroutine(SendReg(request));
    }

    IEnumerator SendReg(string data)
    {
        WWW host = new WWW(data);
        yield return host;
        EventDispatcher.SendEvent(EventName.LoadingHide, new object[0]);
        if(host.error == null)
        {
            // '+' in the reply becomes a space before the text appears in the login modal.
            string clientCode = host.text.Replace("+", " ");
            Debug.LogError("reg answer " + host.text);
            EventDispatcher.SendEvent(EventName.WindowModalShow, new object[] { WindowName.MODAL_LOGIN, 0, clientCode });
        }
        else
        {
            // On failure only the error is logged; no modal is shown.
            DebugLog.Write(host.error);
        }
        EventDispatcher.SendEvent(EventName.LoadingHide, new object[0]);
    }
}
