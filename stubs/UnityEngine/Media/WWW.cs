// Stand-in of Unity's WWW: a real HTTP GET (or file:// read) on a background thread; with WWW_REDIRECT set, http(s) URLs go to <base>/<host>[:port]/<path>?<query>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		AudioClip m_AudioClip;

		public WWW(string url)
		{
			m_Url = url;
			Thread thread = new Thread(Fetch);
			thread.IsBackground = true;
			thread.Start();
		}

		public bool isDone { get { return m_Done; } }
		public override bool keepWaiting { get { return !m_Done; } }

		// Null on success; otherwise the failure, e.g. "404 Not Found".
		public string error { get { return m_Done ? m_Error : null; } }

		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }

		public string text
		{
			get
			{
				if (!m_Done)
				{
					return "";
				}
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		// The body decoded as a RIFF WAV file; null if it is not one.
		public AudioClip audioClip
		{
			get
			{
				if (m_AudioClip == null && m_Done)
				{
					m_AudioClip = AudioClip.FromWav(m_Bytes, Path.GetFileNameWithoutExtension(m_Url.Split('?')[0]));
				}
				return m_AudioClip;
			}
		}

		// No asset bundle can be read here.
		public AssetBundle assetBundle { get { return null; } }

		public static string EscapeURL(string s)
		{
			if (s == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
				{
					sb.Append(c);
				}
				else if (c == ' ')
				{
					sb.Append('+');
				}
				else
				{
					sb.Append('%').Append(b.ToString("x2"));
				}
			}
			return sb.ToString();
		}

		void Fetch()
		{
			try
			{
				if (m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = new Uri(m_Url).LocalPath;
					if (File.Exists(path))
					{
						m_Bytes = File.ReadAllBytes(path);
					}
					else
					{
						m_Error = "Couldn't open file " + path;
					}
					return;
				}
				WebRedirect.Download(m_Url, null, out m_Bytes, out m_Error);
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			finally
			{
				m_Done = true;
			}
		}
	}

	// HTTP GET with the WWW_REDIRECT setting, shared by WWW and UnityWebRequest.
	internal static class WebRedirect
	{
		// Every request goes out at once, as Unity's do: no limit of connections to a host, and pool threads at hand for Mono's blocking web calls (else they queue, one more each half second).
		static WebRedirect()
		{
			ServicePointManager.DefaultConnectionLimit = int.MaxValue;
			ThreadPool.SetMinThreads(100, 100);
		}

		public static string Apply(string url)
		{
			string target = Environment.GetEnvironmentVariable("WWW_REDIRECT");
			int scheme = url.IndexOf("://", StringComparison.Ordinal);
			if (string.IsNullOrEmpty(target) || scheme < 0)
			{
				return url;
			}
			string protocol = url.Substring(0, scheme).ToLowerInvariant();
			if (protocol != "http" && protocol != "https")
			{
				return url;
			}
			string rest = url.Substring(scheme + 3);
			int hash = rest.IndexOf('#');
			if (hash >= 0)
			{
				rest = rest.Substring(0, hash);
			}
			int end = rest.IndexOfAny(new[] { '/', '?' });
			string authority = end < 0 ? rest : rest.Substring(0, end);
			string pathAndQuery = end < 0 ? "/" : rest.Substring(end);
			if (pathAndQuery.StartsWith("?"))
			{
				pathAndQuery = "/" + pathAndQuery;
			}
			int at = authority.LastIndexOf('@');
			if (at >= 0)
			{
				authority = authority.Substring(at + 1);
			}
			return target.TrimEnd('/') + "/" + authority + pathAndQuery;
		}

		// GETs the (redirected) url: the status code (0 when no answer came), the body, and null or the failure ("404 Not Found", or the network error).
		public static long Download(string url, Dictionary<string, string> headers, out byte[] body, out string error)
		{
			body = new byte[0];
			error = null;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Apply(url));
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					request.Headers[h.Key] = h.Value;
				}
			}
			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e)
			{
				response = e.Response as HttpWebResponse;
				if (response == null)
				{
					error = e.Message;
					return 0;
				}
			}
			using (response)
			using (Stream stream = response.GetResponseStream())
			using (MemoryStream ms = new MemoryStream())
			{
				stream.CopyTo(ms);
				body = ms.ToArray();
				int code = (int)response.StatusCode;
				if (code >= 400)
				{
					error = code + " " + response.StatusDescription;
				}
				return code;
			}
		}
	}
}
