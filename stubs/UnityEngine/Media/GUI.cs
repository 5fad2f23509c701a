// Stand-in of Unity's immediate-mode GUI (GUILayout, GUIStyle, Event): draws nothing, no button is ever pressed, no key is held.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
	}

	public class GUIStyle
	{
		readonly string m_Name;

		public GUIStyle(string name)
		{
			m_Name = name;
		}

		public string name { get { return m_Name; } }

		public static implicit operator GUIStyle(string str)
		{
			return new GUIStyle(str);
		}
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return text;
		}

		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}
	}

	public class Event
	{
		static readonly Event s_Current = new Event();

		public static Event current { get { return s_Current; } }

		public bool command { get { return false; } }
		public bool control { get { return false; } }
	}
}
