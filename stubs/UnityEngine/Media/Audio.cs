// Stand-in of Unity's AudioClip (holds its samples) and AudioSource (plays for the clip's length by Time.time; no sound).
using System;
using System.Text;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public delegate void PCMReaderCallback(float[] data);
		public delegate void PCMSetPositionCallback(int position);

		int m_Channels = 1;
		int m_Frequency = 44100;
		float[] m_Data = new float[0];

		// A blank clip: no samples.
		internal AudioClip()
		{
		}

		public int samples { get { return m_Data.Length / m_Channels; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
		public float length { get { return m_Frequency > 0 ? (float)samples / m_Frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return Create(name, lengthSamples, channels, frequency, stream, null, null);
		}

		// With a reader, the whole clip is read through it at once, from position 0.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Channels = channels;
			clip.m_Frequency = frequency;
			clip.m_Data = new float[lengthSamples * channels];
			if (pcmreadercallback != null)
			{
				if (pcmsetpositioncallback != null)
				{
					pcmsetpositioncallback(0);
				}
				const int chunk = 4096;
				for (int offset = 0; offset < clip.m_Data.Length; offset += chunk)
				{
					float[] part = new float[Math.Min(chunk, clip.m_Data.Length - offset)];
					pcmreadercallback(part);
					Array.Copy(part, 0, clip.m_Data, offset, part.Length);
				}
				if (pcmsetpositioncallback != null)
				{
					pcmsetpositioncallback(0);
				}
			}
			return clip;
		}

		// Fills data from the sample offsetSamples on, wrapping round at the end, as Unity's does.
		public bool GetData(float[] data, int offsetSamples)
		{
			if (m_Data.Length == 0)
			{
				return false;
			}
			int start = offsetSamples * m_Channels;
			for (int i = 0; i < data.Length; i++)
			{
				data[i] = m_Data[(start + i) % m_Data.Length];
			}
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			if (m_Data.Length == 0)
			{
				return false;
			}
			int start = offsetSamples * m_Channels;
			for (int i = 0; i < data.Length; i++)
			{
				m_Data[(start + i) % m_Data.Length] = data[i];
			}
			return true;
		}

		// Decodes a RIFF WAV file (PCM 8/16/24/32-bit or 32-bit float); null if it is not one.
		internal static AudioClip FromWav(byte[] wav, string name)
		{
			if (wav == null || wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
			{
				return null;
			}
			int format = 0;
			int channels = 0;
			int rate = 0;
			int bits = 0;
			int pos = 12;
			while (pos + 8 <= wav.Length)
			{
				string id = Encoding.ASCII.GetString(wav, pos, 4);
				int size = BitConverter.ToInt32(wav, pos + 4);
				int body = pos + 8;
				if (id == "fmt ")
				{
					format = BitConverter.ToInt16(wav, body);
					channels = BitConverter.ToInt16(wav, body + 2);
					rate = BitConverter.ToInt32(wav, body + 4);
					bits = BitConverter.ToInt16(wav, body + 14);
				}
				else if (id == "data" && channels > 0)
				{
					if (size < 0 || body + size > wav.Length)
					{
						size = wav.Length - body;
					}
					int bytes = bits / 8;
					int count = size / bytes;
					float[] data = new float[count - count % channels];
					for (int i = 0; i < data.Length; i++)
					{
						int o = body + i * bytes;
						if (format == 3 && bits == 32)
						{
							data[i] = BitConverter.ToSingle(wav, o);
						}
						else if (bits == 8)
						{
							data[i] = (wav[o] - 128) / 128f;
						}
						else if (bits == 16)
						{
							data[i] = BitConverter.ToInt16(wav, o) / 32768f;
						}
						else if (bits == 24)
						{
							data[i] = ((wav[o] << 8 | wav[o + 1] << 16 | wav[o + 2] << 24) >> 8) / 8388608f;
						}
						else if (bits == 32)
						{
							data[i] = BitConverter.ToInt32(wav, o) / 2147483648f;
						}
					}
					AudioClip clip = new AudioClip();
					clip.name = name;
					clip.m_Channels = channels;
					clip.m_Frequency = rate;
					clip.m_Data = data;
					return clip;
				}
				pos = body + size + (size & 1);
			}
			return null;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;

		// Playback: m_Offset seconds into the clip at Time.time m_StartTime, moving at pitch speed.
		bool m_Playing;
		float m_StartTime;
		float m_Offset;

		// A clip that has played to its end stops and rewinds, as Unity's does.
		void Refresh()
		{
			if (m_Playing && (clip == null || (!loop && Position() >= clip.length)))
			{
				m_Playing = false;
				m_Offset = 0f;
			}
		}

		float Position()
		{
			return m_Offset + (Time.time - m_StartTime) * pitch;
		}

		public float time
		{
			get
			{
				Refresh();
				if (!m_Playing)
				{
					return m_Offset;
				}
				float t = Math.Max(m_Offset, Position());
				return loop && clip.length > 0f ? t % clip.length : t;
			}
			set
			{
				Refresh();
				m_Offset = value;
				m_StartTime = Time.time;
			}
		}

		public bool isPlaying
		{
			get
			{
				Refresh();
				return m_Playing;
			}
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			Refresh();
			if (m_Playing)
			{
				m_Offset = 0f;
			}
			m_StartTime = Time.time + delay;
			m_Playing = true;
		}

		public void Pause()
		{
			if (isPlaying)
			{
				m_Offset = time;
				m_Playing = false;
			}
		}

		public void Stop()
		{
			m_Playing = false;
			m_Offset = 0f;
		}
	}
}
