// The HTTP side of the backend stand-in (the target of the app's WWW_REDIRECT): a URL http://H/P?Q arrives as /H/P?Q and is routed by P.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace ServerStub
{
	public class HttpServer
	{
		// Handlers by path without the host segment, e.g. "version.html".
		public readonly Dictionary<string, Action<HttpListenerContext>> Routes = new Dictionary<string, Action<HttpListenerContext>>();
		readonly HttpListener listener = new HttpListener();

		public HttpServer(int port)
		{
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Prefixes.Add("http://localhost:" + port + "/");
		}

		public void Start()
		{
			listener.Start();
			Thread t = new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context = listener.GetContext();
					ThreadPool.QueueUserWorkItem(_ => Serve(context));
				}
			});
			t.IsBackground = true;
			t.Start();
		}

		void Serve(HttpListenerContext context)
		{
			try
			{
				string path = context.Request.Url.AbsolutePath.TrimStart('/');
				int slash = path.IndexOf('/');
				path = slash < 0 ? "" : path.Substring(slash + 1);
				Action<HttpListenerContext> handler;
				if (Routes.TryGetValue(path, out handler))
					handler(context);
				else
					WriteText(context, 404, "Not found");
			}
			catch (Exception e)
			{
				Console.WriteLine("http: " + context.Request.Url + ": " + e);
				WriteText(context, 500, "Server error");
			}
		}

		// The raw (still escaped) value of a query parameter, or null.
		public static string Query(HttpListenerContext context, string name)
		{
			foreach (string pair in context.Request.Url.Query.TrimStart('?').Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && pair.Substring(0, eq) == name)
					return pair.Substring(eq + 1);
			}
			return null;
		}

		public static void WriteText(HttpListenerContext context, int status, string text)
		{
			WriteBytes(context, status, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(text));
		}

		public static void WriteBytes(HttpListenerContext context, int status, string contentType, byte[] bytes)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
