// Stand-in of Unity's Android JNI bridge: no Java here; every call is recorded in AndroidJavaObject.Log and answers a default value or a new AndroidJavaObject.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		// One line a call, e.g. "new java.io.File(/data/ScreenShot.png)", "android.content.Intent.putExtra(android.content.Intent.EXTRA_TEXT, hello)".
		public static readonly List<string> Log = new List<string>();

		readonly string m_ClassName;
		readonly object[] m_Args;

		public AndroidJavaObject(string className, params object[] args) : this(className, args, "new " + className + "(" + Format(args) + ")")
		{
		}

		// line: what to record, or null; an object handed back by a call is named after where it came from.
		internal AndroidJavaObject(string className, object[] args, string line)
		{
			m_ClassName = className;
			m_Args = args ?? new object[0];
			if (line != null)
			{
				Record(line);
			}
		}

		public void Call(string methodName, params object[] args)
		{
			Record(m_ClassName + "." + methodName + "(" + Format(args) + ")");
		}

		// java.io.File.exists answers whether the file is there; everything else answers a default.
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Record(m_ClassName + "." + methodName + "(" + Format(args) + ")");
			if (typeof(ReturnType) == typeof(bool) && m_ClassName == "java.io.File" && methodName == "exists" && m_Args.Length == 1)
			{
				return (ReturnType)(object)File.Exists(m_Args[0] as string);
			}
			return Answer<ReturnType>(m_ClassName + "." + methodName + "()");
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Record(m_ClassName + "." + methodName + "(" + Format(args) + ")");
			return Answer<ReturnType>(m_ClassName + "." + methodName + "()");
		}

		// A static string field answers its own name, e.g. "android.content.Intent.ACTION_SEND".
		public FieldType GetStatic<FieldType>(string fieldName)
		{
			Record("get " + m_ClassName + "." + fieldName);
			if (typeof(FieldType) == typeof(string))
			{
				return (FieldType)(object)(m_ClassName + "." + fieldName);
			}
			return Answer<FieldType>(m_ClassName + "." + fieldName);
		}

		public override string ToString()
		{
			return m_ClassName;
		}

		static T Answer<T>(string origin)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(origin, null, null);
			}
			return default(T);
		}

		static string Format(object[] args)
		{
			return string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString()).ToArray());
		}

		static void Record(string line)
		{
			lock (Log)
			{
				Log.Add(line);
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, null, "class " + className)
		{
		}
	}
}
