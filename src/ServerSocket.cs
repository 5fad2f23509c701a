/*
 * Runs a TLS client over TCP and splits incoming bytes into newline-terminated text lines. Init
 * connects, validates the server certificate and starts a chain of asynchronous reads. Each read
 * callback appends bytes to a large data buffer, moves complete lines into receiveResult under a
 * lock, and starts the next read. Failures set flags that Update, on the main thread, turns into
 * ServerConnectError events, and a closing flag set elsewhere becomes a Close call there. Close
 * tears everything down and raises ServerDisconnected.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography.X509Certificates;

using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System.Threading;
using Debug = UnityEngine.Debug;

public class DC_SocketData
{
    public string jobId;
    public string methodName;
    public string statusCode;
    public object outputData;
}

public class ServerSocket : MonoBehaviour
{
    #region Public/private
    
    /// <summary>
    /// Static so that read-callback errors reach Update. It is set on a connect or read failure and
    /// cleared once reported, or by Close.
    /// </summary>
    public static bool errorConnect = false;
    
    public int m_port = 5000;
    public string m_ip = string.Empty;
    
    /// <summary>
    /// The read callback fills this off the main thread and the main thread drains it, hence the
    /// locks.
    /// </summary>
    public List<string> receiveResult;
    private Thread socketThread;
    private SslStream sslStream = null;
    private TcpClient tcpClient = null;

    /// <summary>
    /// Count of valid, not yet split bytes at the start of _dataBuffer, carried across reads.
    /// </summary>
    private int numberOfBytesRead = 0;
    private StreamWriter writer = null;

    /// <summary>
    /// A line longer than the 7,000,000-byte data buffer makes Array.Copy throw, which ends the
    /// read chain as a connection error.
    /// </summary>
    private int SocketDataSize = 7000000,
                SocketBufSize = 102400;

    /// <summary>
    /// Init sets ready even on failure, so Update can report the error; Close clears it.
    /// </summary>
    public bool ready = false;
    public bool closing = false;

    private int _numberOfBytesRead = 0;
    private byte[] _dataBuffer;
    private byte[] _readBuffer;

    private string errorString = string.Empty;
    #endregion

    #region Init
    public bool Init(string ip)
    {
        // A new list drops any lines left over from an earlier connection.
        receiveResult = new List<string>();

        errorConnect = false; closing = false;

        m_ip = ip;
        
        
        try
        {

            DebugLog.Write(DebugLogType.Connect, new object[] { "4.1", "Инициализация сервера", m_ip + "|" + m_port});
            
            // The constructor connects synchronously; an unreachable or refusing host throws into
            // the catch.
            tcpClient = new TcpClient(ip, m_port);

            if (tcpClient != null && tcpClient.Connected)
            {
                sslStream = new SslStream(tcpClient.GetStream(), true, new RemoteCertificateValidationCallback(CertificateValidationCallback));

                // The same ip string used to connect is also the name the certificate is matched
                // against.
                sslStream.AuthenticateAsClient(ip);

                writer = new StreamWriter(sslStream);

                _dataBuffer = new byte[SocketDataSize];
                _readBuffer = new byte[SocketBufSize];

                // The thread only issues the first BeginRead; each later read is started from the
                // callback.
                socketThread = new Thread(GetSslSocketChunk);
                socketThread.Start();
            }

        }
        catch (Exception e)
        {
            ready = true;
            errorConnect = true;
            DebugLog.Write(DebugLogType.Connect, new object[] { "4.2", "Инициализация сервера " + m_ip + "|" + m_port, "Error" });
            return false;
            
        }

        ready = true;
        DebugLog.Write(DebugLogType.Connect, new object[] { "4.2", "Инициализация сервера " + m_ip + "|" + m_port, "Success" });
        return true;
    }

    #endregion

    #region Connect SSL

    private bool CertificateValidationCallback(
       object sender,
       X509Certificate certificate,
       X509Chain chain,
       SslPolicyErrors sslPolicyErrors)
    {
        // Any certificate policy error rejects the connection.
        return sslPolicyErrors == SslPolicyErrors.None;
    }

    void GetSslSocketChunk()
    {
        sslStream.BeginRead(_readBuffer, 0, SocketBufSize, SslAsyncRead, null);
    }

    void SslAsyncRead(IAsyncResult result)
    {
        try
        {
            // распаковка шифрованного трафика
            int numberOfBytesRead = sslStream.EndRead(result);
            // Zero bytes means the peer closed the stream; throwing routes this into the error
            // flag.
            if (numberOfBytesRead == 0) throw new IOException("Connection closed");

            // The local count is this chunk's size; the field counts all buffered bytes.
            Array.Copy(_readBuffer, 0, _dataBuffer, this.numberOfBytesRead, numberOfBytesRead);
            this.numberOfBytesRead += numberOfBytesRead;

            int position = 0;
            // разделяем входящие команды и записываем в лист. Каждая команда разделена символом переноса строки
            while (position >= 0)
            {
                // Example: buffered bytes ab, newline, cd (count 5). The newline at 2 yields the
                // line "ab", and "cd" moves to the front with count 2. The next search finds the
                // stale newline at 2, which is not below 2, so the loop stops and keeps "cd" for
                // the next read.
                position = Array.IndexOf(_dataBuffer, (byte)'\n');
                // IndexOf scans the whole buffer, so a hit at or past the valid count is leftover
                // data and means no complete line is buffered.
                if (position >= this.numberOfBytesRead)
                    break;

                if (position >= 0)
                {
                    string recData = Encoding.UTF8.GetString(_dataBuffer, 0, position);

                    lock (receiveResult) receiveResult.Add(recData);
                    // сокращаем data
                    position += 1;
                    this.numberOfBytesRead -= position;
                    Array.Copy(_dataBuffer, position, _dataBuffer, 0, this.numberOfBytesRead);
                }
            }
            GetSslSocketChunk();
        }
        catch (Exception e)
        {
            // No new read starts after an error; Update reports it on the main thread.
            errorConnect = true;
            errorString =  "Ошибка SslAsyncRead";
        }
    }

    #endregion

    #region AfterCommandStuff

    void Update()
    {
        // Server.Close only sets the flag; the real Close runs here on the main thread.
        if (closing)
        {
            closing = false;
            Close();
        }

        // Errors are not reported while Main.isDisconnect is set, so a deliberate logout does not
        // start reconnect handling.
        if (errorConnect && ready && !Main.isDisconnect)
        {
            errorConnect = false;
            EventDispatcher.SendEvent(EventName.ServerConnectError, new object[] { errorString });
        }
    }
    #endregion

    #region Close/Send
    /// <summary>
    /// Besides closing the stream, writer, client and thread, this purges all models via
    /// MainController and raises ServerDisconnected, which resets ConnectManager's server stage.
    /// </summary>
    public void Close()
    {

        ready = false;
        DebugLog.Write(DebugLogType.Connect, new object[] { "Close", "Сокет закрывается", string.Empty });
        if (sslStream != null)      sslStream.Close();
        if (writer != null)         writer.Close();
        if (tcpClient != null)      tcpClient.Close();
        if (socketThread != null)   socketThread.Abort();

        MainController.PurgeAllModels();

        closing = false;
        errorConnect = false;

        EventDispatcher.SendEvent(EventName.ServerDisconnected, new object[] { });
    }

	/// <summary>
	/// A failed write only records errorString; errorConnect is not set here.
	/// </summary>
	public void Send(string data, string info)
    {
        try
        {
            writer.Write(data);
            writer.Flush();
        }
        catch (Exception e)
        {
            errorString = "Ошибка SendData";
        }
    }

    /// <summary>
    /// Throws on an empty list; Server.Update checks Count before calling.
    /// </summary>
    public string GetFirstItemOfCommandList()
    {
        lock (receiveResult)
        {
            string data = receiveResult[0]; receiveResult.RemoveAt(0);
            return data;
        }
    }
    #endregion
}
