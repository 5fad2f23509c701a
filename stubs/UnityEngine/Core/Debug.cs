// Stand-in of Unity's Debug: log lines to standard output with a level prefix.
using System;
using System.Collections.Generic;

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

		// The exception and its stack, without the frames of the stand-in's reflective call.
		public static void LogException(Exception exception)
		{
			List<string> lines = new List<string>();
			foreach (string line in exception.ToString().Split('\n'))
			{
				if (!line.Contains("System.Reflection.RuntimeMethodInfo") && !line.Contains("System.Reflection.MethodBase.Invoke"))
				{
					lines.Add(line);
				}
			}
			Write("[Exception] ", string.Join("\n", lines));
		}
	}
}
