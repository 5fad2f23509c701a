/*
 * Owns the single socket connection through a static instance and turns incoming lines into
 * events. ServerConnect resets authorization and opens the socket. Update takes one queued line
 * per frame: the first line after a connect is the authorization string, and every later line
 * becomes ReceiveData. Send writes outgoing text through the instance's socket with a newline
 * terminator.
 */
using UnityEngine;
using System;
using System.Text;
using Caltevex;

public class Server : MonoBehaviour
{
    public static Server instance;
    public static bool authorization = false;
    public static string authorizationString;
    public static string sourceAgentUid = string.Empty, lastUID = string.Empty;

    public static int sourceJobUid = 0;
    public static bool waitJob = false;

    /// <summary>
    /// Requires Awake to have set instance. The UTF-8 round trip replaces any unpaired surrogate
    /// with the replacement character.
    /// </summary>
    public static void Send(string data, string info)
	{
	    UTF8Encoding encoder = new UTF8Encoding();
        data = encoder.GetString(encoder.GetBytes(data));

		DebugLog.Write(DebugLogType.Server_Request, new object[]{info, Lib.DecodeJsonString(data)});
		// The added newline matches the line framing used for incoming data.
		instance.socketBus.Send(data + '\n', info);
	}

    public static void Disconnected()
    {
        instance.Close();
    }


    public ServerSocket socketBus;
    
    string buffered_server_ip = string.Empty;

    void Awake()
    {
        instance = this;
        EventDispatcher.Add(EventName.ServerConnect, ServerConnect);
        EventDispatcher.Add(EventName.ServerDisconnect, Close);
    }

    void ServerConnect(object[] args)
    {
        string ip = (string)args[0];

        buffered_server_ip = ip;

        // Clearing authorization makes the next received line count as the new authorization
        // string.
        authorization = false; authorizationString = string.Empty;

        // On failure no event is sent here; ServerSocket.Update reports the error on a later
        // frame.
        if (socketBus.Init(ip))
        {
            EventDispatcher.SendEvent(EventName.ServerConnected, new object[] { });
        }
    }
    #region Function

    // Ловим события из сокета. Первое сообщение это авторизация. Остальные ответы на запросы.
	void Update()
	{

	    // Handles one line per frame; any other lines wait for later frames.
	    if (socketBus.receiveResult.Count <= 0) return;

        string data = socketBus.GetFirstItemOfCommandList();
        DebugLog.Write(DebugLogType.ServerData, new object[] { data });

        if (authorization)
        {
            try
            {
                // Exceptions from ReceiveData handlers are caught, so that line is dropped and
                // later frames keep draining the queue.
                EventDispatcher.SendEvent(EventName.ReceiveData, new object[] {data});
            }
            catch (Exception exc)
            {
            }
        }
        else
        {
            authorization = true;
            authorizationString = data;
            DebugLog.Write(DebugLogType.Connect, new object[] { "5", "Пришёл код авторизации", data });
            EventDispatcher.SendEvent(EventName.LoginAuthorization, new object[]{});
        }
	}    

    public void Close()
    {
        // Only sets the closing flag; ServerSocket.Update does the actual close on its next frame.
        if(socketBus != null && socketBus.ready)
        {
            DebugLog.Write(DebugLogType.Connect, new object[] { "-", "Соединение с сервером закрывается", string.Empty });
            socketBus.closing = true;
        }
    }

    void OnApplicationQuit()
    {
        Close();
    }
    #endregion
}
