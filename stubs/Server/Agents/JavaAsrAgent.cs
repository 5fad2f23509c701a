// Stand-in of the speech recognition agent: no served package recognises the app's language, so it recognises only the words the stand-in's own voice has said (the TTS word files), by the loudness envelope of the recorded clip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

namespace ServerStub
{
	public partial class JavaAsrAgent : Agent
	{
		// A 10 ms step of the envelope; a step louder than this (of 1) is voice.
		const double Step = 0.01;
		const double Silence = 0.01;
		// The least likeness (correlation of the envelopes) that counts as the word.
		const double Likeness = 0.8;

		// "|base64EncodeStringStart|<WAV>|base64EncodeStringEnd|" -> Yandex's XML: <recognitionResults success="1"><variant confidence="..">word</variant></recognitionResults>, success="0" when nothing is recognised.
		public string getYandexASR(Job job)
		{
			double likeness;
			string word = Recognise(job.Input, out likeness);
			if (word == null)
				return "<?xml version=\"1.0\" encoding=\"utf-8\"?><recognitionResults success=\"0\" />";
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><recognitionResults success=\"1\"><variant confidence=\"" + likeness.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "\">" + SecurityElement.Escape(word) + "</variant></recognitionResults>";
		}

		// "|modelNameStart|ru-ru|modelNameEnd||base64EncodeStringStart|...": the recognised text, "" when nothing.
		public string getSphinx4ASR(Job job)
		{
			double likeness;
			return Recognise(job.Input, out likeness) ?? "";
		}

		public string getPocketSphinxASR(Job job)
		{
			return getSphinx4ASR(job);
		}

		// The TTS word whose envelope is most like the clip's, or null.
		string Recognise(string input, out double best)
		{
			best = 0;
			string start = "|base64EncodeStringStart|", end = "|base64EncodeStringEnd|";
			int a = input.IndexOf(start), b = input.IndexOf(end);
			if (a < 0 || b < a)
				throw new JobError("No audio");
			byte[] wav;
			try
			{
				wav = Convert.FromBase64String(input.Substring(a + start.Length, b - a - start.Length));
			}
			catch (FormatException)
			{
				throw new JobError("Bad audio");
			}
			double[] heard = Envelope(wav);
			Console.WriteLine("asr: " + heard.Length * Step + " s of voice");
			if (heard.Length == 0)
				return null;
			string found = null;
			foreach (string file in Directory.GetFiles(SpeechFiles.Instance.Folder, "w-*.wav"))
			{
				double[] said = Envelope(File.ReadAllBytes(file));
				if (said.Length == 0 || Math.Abs(said.Length - heard.Length) > 0.15 * said.Length)
					continue;
				double likeness = Correlation(heard, Stretch(said, heard.Length));
				if (likeness > best)
				{
					best = likeness;
					found = Path.GetFileNameWithoutExtension(file).Substring(2);
				}
			}
			Console.WriteLine("asr: " + (found ?? "nothing") + " " + best.ToString("0.00"));
			return best >= Likeness ? found : null;
		}

		// The RMS of each 10 ms of a 16-bit PCM WAV's first channel, from the first to the last voiced step.
		static double[] Envelope(byte[] wav)
		{
			int channels = BitConverter.ToInt16(wav, 22);
			int rate = BitConverter.ToInt32(wav, 24);
			int data = 12;
			while (data + 8 <= wav.Length && Encoding.ASCII.GetString(wav, data, 4) != "data")
				data += 8 + BitConverter.ToInt32(wav, data + 4);
			int count = Math.Min(BitConverter.ToInt32(wav, data + 4), wav.Length - data - 8) / 2 / channels;
			int step = (int)(rate * Step);
			List<double> env = new List<double>();
			for (int s = 0; s + step <= count; s += step)
			{
				double sum = 0;
				for (int i = s; i < s + step; i++)
				{
					double v = BitConverter.ToInt16(wav, data + 8 + i * channels * 2) / 32768.0;
					sum += v * v;
				}
				env.Add(Math.Sqrt(sum / step));
			}
			int first = env.FindIndex(v => v > Silence), last = env.FindLastIndex(v => v > Silence);
			return first < 0 ? new double[0] : env.Skip(first).Take(last - first + 1).ToArray();
		}

		static double[] Stretch(double[] v, int length)
		{
			return Enumerable.Range(0, length).Select(i => v[(int)((long)i * v.Length / length)]).ToArray();
		}

		static double Correlation(double[] x, double[] y)
		{
			double mx = x.Average(), my = y.Average(), sxy = 0, sxx = 0, syy = 0;
			for (int i = 0; i < x.Length; i++)
			{
				sxy += (x[i] - mx) * (y[i] - my);
				sxx += (x[i] - mx) * (x[i] - mx);
				syy += (y[i] - my) * (y[i] - my);
			}
			return sxx == 0 || syy == 0 ? 0 : sxy / Math.Sqrt(sxx * syy);
		}
	}
}
