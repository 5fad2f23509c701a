// Stand-in of Unity's Input: no mouse, touch or sensor input; a key is pressed only through Player.PressKey.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// Frame in which each key went down.
		static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
		static readonly List<KeyCode> pending = new List<KeyCode>();
		static LocationService locationService;

		internal static void Press(KeyCode key)
		{
			lock (pending)
			{
				pending.Add(key);
			}
		}

		// Called by the player at the start of each frame, after Time.frameCount moved on.
		internal static void BeginFrame()
		{
			lock (pending)
			{
				foreach (KeyCode key in pending)
				{
					downFrame[key] = Time.frameCount;
				}
				pending.Clear();
			}
		}

		internal static void Clear()
		{
			lock (pending)
			{
				pending.Clear();
				downFrame.Clear();
			}
		}

		static bool DownAt(KeyCode key, int frame)
		{
			int f;
			return downFrame.TryGetValue(key, out f) && f == frame;
		}

		public static bool GetKey(KeyCode key)
		{
			return DownAt(key, Time.frameCount);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return DownAt(key, Time.frameCount);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return DownAt(key, Time.frameCount - 1);
		}

		public static bool anyKey
		{
			get { return downFrame.ContainsValue(Time.frameCount); }
		}

		public static bool anyKeyDown
		{
			get { return downFrame.ContainsValue(Time.frameCount); }
		}

		public static string inputString
		{
			get { return ""; }
		}

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static Vector2 mouseScrollDelta
		{
			get { return Vector2.zero; }
		}

		public static bool GetMouseButton(int button)
		{
			return false;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return false;
		}

		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static LocationService location
		{
			get
			{
				if (locationService == null)
				{
					locationService = new LocationService();
				}
				return locationService;
			}
		}
	}
}
