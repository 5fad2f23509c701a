// Stand-in of Unity's Debug: log lines to standard output with a level prefix.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		static readonly object gate = new object();

		static void Write(string prefix, object message)
		{
			lock (gate)
			{
				Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
			}
		}

		public static void Log(object message)
		{
			Write("[Log] ", message);
		}

		public static void LogWarning(object message)
		{
			Write("[Warning] ", message);
		}

		public static void LogError(object message)
		{
			Write("[Error] ", message);
		}

		public static void LogException(Exception exception)
		{
			Write("[Exception] ", exception);
		}
	}
}
