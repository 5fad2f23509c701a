// Stand-in of Unity's device services: Microphone (input only from the WAV file named by MIC_WAV), GPS (none), SystemInfo, QualitySettings and Profiler.
using System;
using System.IO;

namespace UnityEngine
{
	// With MIC_WAV naming a WAV file there is one microphone, "stub-mic", that hears that file once, from when the variable names it (then silence); else there is none.
	public static class Microphone
	{
		static AudioClip s_Clip;
		static float s_StartTime;
		// The samples the microphone hears (null: silence), from which sample on, the file they came from, and how many samples are in the clip so far.
		static float[] s_Source;
		static long s_SourceStart;
		static string s_Heard;
		static long s_Written;

		public static string[] devices
		{
			get
			{
				string wav = Environment.GetEnvironmentVariable("MIC_WAV");
				return !string.IsNullOrEmpty(wav) && File.Exists(wav) ? new[] { "stub-mic" } : new string[0];
			}
		}

		// A looping clip of lengthSec seconds; the samples heard are written into it as time goes on, by GetPosition.
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
			s_StartTime = Time.time;
			s_Written = 0;
			s_Source = null;
			s_Heard = null;
			return s_Clip;
		}

		public static bool IsRecording(string deviceName)
		{
			return s_Clip != null;
		}

		public static int GetPosition(string deviceName)
		{
			if (s_Clip == null)
			{
				return 0;
			}
			string file = Environment.GetEnvironmentVariable("MIC_WAV");
			if (file != s_Heard)
			{
				s_Heard = file;
				AudioClip wav = devices.Length > 0 ? AudioClip.FromWav(File.ReadAllBytes(file), "mic") : null;
				s_Source = wav == null ? null : Resample(wav, s_Clip.frequency);
				s_SourceStart = s_Written;
			}
			long now = (long)((Time.time - s_StartTime) * s_Clip.frequency);
			if (now > s_Written)
			{
				float[] heard = new float[now - s_Written];
				for (long i = 0; i < heard.Length && s_Source != null; i++)
				{
					long at = s_Written + i - s_SourceStart;
					heard[i] = at < s_Source.Length ? s_Source[at] : 0f;
				}
				s_Clip.SetData(heard, (int)(s_Written % s_Clip.samples));
				s_Written = now;
			}
			return (int)(s_Written % s_Clip.samples);
		}

		public static void End(string deviceName)
		{
			s_Clip = null;
			s_Source = null;
		}

		// The WAV's first channel at the given rate, by nearest sample.
		static float[] Resample(AudioClip wav, int frequency)
		{
			float[] all = new float[wav.samples * wav.channels];
			wav.GetData(all, 0);
			int count = (int)((long)wav.samples * frequency / wav.frequency);
			float[] result = new float[count];
			for (int i = 0; i < count; i++)
			{
				long src = (long)i * wav.frequency / frequency;
				result[i] = all[src * wav.channels];
			}
			return result;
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
