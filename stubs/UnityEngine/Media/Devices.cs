// Stand-in of Unity's device services: Microphone (silence), GPS (none), SystemInfo, QualitySettings and Profiler.
using System;
using System.IO;

namespace UnityEngine
{
	// A microphone that hears silence: a looping clip of zeros whose write position moves on with time.
	public static class Microphone
	{
		static AudioClip s_Clip;
		static float s_StartTime;

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
			s_StartTime = Time.time;
			return s_Clip;
		}

		public static int GetPosition(string deviceName)
		{
			return s_Clip == null ? 0 : (int)((long)((Time.time - s_StartTime) * s_Clip.frequency) % s_Clip.samples);
		}

		public static void End(string deviceName)
		{
			s_Clip = null;
		}
	}

	public enum LocationServiceStatus
	{
		Stopped = 0,
		Initializing = 1,
		Running = 2,
		Failed = 3
	}

	public struct LocationInfo
	{
		public float latitude { get { return 0f; } }
		public float longitude { get { return 0f; } }
	}

	// A device whose GPS the user has switched off: Start fails.
	public class LocationService
	{
		LocationServiceStatus m_Status = LocationServiceStatus.Stopped;

		public bool isEnabledByUser { get { return false; } }
		public LocationServiceStatus status { get { return m_Status; } }
		public LocationInfo lastData { get { return new LocationInfo(); } }

		public void Start()
		{
			m_Status = LocationServiceStatus.Failed;
		}

		public void Stop()
		{
			m_Status = LocationServiceStatus.Stopped;
		}
	}

	public static class SystemInfo
	{
		// A fixed id per data folder, kept in a file there.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device-id.txt");
				if (!File.Exists(file))
				{
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				}
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public static class QualitySettings
	{
		static int s_Level = 5;

		public static int vSyncCount { get; set; }

		public static int GetQualityLevel()
		{
			return s_Level;
		}

		public static void SetQualityLevel(int index)
		{
			s_Level = index;
		}
	}

	public static class Profiler
	{
		public static int GetRuntimeMemorySize(Object o)
		{
			Texture t = o as Texture;
			return t != null ? t.width * t.height * 4 : 0;
		}
	}
}
