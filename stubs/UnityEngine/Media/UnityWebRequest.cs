// Stand-in of Unity's UnityWebRequest: a real HTTP GET on a background thread, redirected like WWW by WWW_REDIRECT.
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
	public class UnityWebRequest
	{
		readonly string m_Url;
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		readonly DownloadHandler m_Handler = new DownloadHandler();
		string m_Error;
		long m_Code;
		bool m_NetworkError;

		UnityWebRequest(string url)
		{
			m_Url = url;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri);
		}

		public string url { get { return m_Url; } }
		public string error { get { return m_Error; } }
		public long responseCode { get { return m_Code; } }
		public bool isNetworkError { get { return m_NetworkError; } }
		public bool isError { get { return m_Error != null; } }
		public DownloadHandler downloadHandler { get { return m_Handler; } }

		public void SetRequestHeader(string name, string value)
		{
			m_Headers[name] = value;
		}

		public AsyncOperation Send()
		{
			return SendWebRequest();
		}

		public AsyncOperation SendWebRequest()
		{
			AsyncOperation op = new AsyncOperation();
			op.done = false;
			Thread thread = new Thread(() =>
			{
				try
				{
					m_Code = WebRedirect.Download(m_Url, m_Headers, out m_Handler.m_Data, out m_Error);
					m_NetworkError = m_Code == 0;
				}
				catch (System.Exception e)
				{
					m_NetworkError = true;
					m_Error = e.Message;
				}
				finally
				{
					op.done = true;
				}
			});
			thread.IsBackground = true;
			thread.Start();
			return op;
		}
	}

	public class DownloadHandler
	{
		internal byte[] m_Data = new byte[0];

		public byte[] data { get { return m_Data; } }
		public string text { get { return Encoding.UTF8.GetString(m_Data); } }
	}
}
