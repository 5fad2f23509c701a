// The TTS word files of the backend stand-in: for a word ("w-<word>") or a lexicon id ("id-<n>") espeak-ng makes the .wav, and the .dur holds "<end time in seconds> <phoneme>" lines from espeak-ng's phonemes spread over the voiced part of the audio, the last one ending with the audio.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace ServerStub
{
	public class SpeechFiles
	{
		// Set where the server is wired; JavaTtsAgent makes its files here.
		public static SpeechFiles Instance;

		static readonly Regex NamePattern = new Regex(@"^(id-[0-9]+|w-[\p{L}\[\]]+)$");
		const string Vowels = "aeiouyAEIOUY@83&";
		// A sample above this (of 32767) is voice, not silence.
		const int Threshold = 300;

		readonly Store store;
		readonly string dir;
		// One lock per word name, so that different words are made at the same time.
		readonly ConcurrentDictionary<string, object> locks = new ConcurrentDictionary<string, object>();

		// The URL the word file names are appended to (the app fetches it through WWW_REDIRECT).
		public readonly string BaseUrl;

		public SpeechFiles(HttpServer http, Store store, Options options)
		{
			this.store = store;
			dir = Path.Combine(options.DataDir, "tts");
			Directory.CreateDirectory(dir);
			BaseUrl = "http://localhost:" + options.HttpPort + "/tts?file=";
			http.Routes["tts"] = Serve;
		}

		// /tts?file=<name>.wav|.dur, the name escaped as WWW.EscapeURL does.
		void Serve(HttpListenerContext context)
		{
			string file = Uri.UnescapeDataString((HttpServer.Query(context, "file") ?? "").Replace('+', ' '));
			string ext = Path.GetExtension(file);
			string name = Path.GetFileNameWithoutExtension(file);
			if ((ext != ".wav" && ext != ".dur") || !NamePattern.IsMatch(name))
			{
				HttpServer.WriteText(context, 404, "Not found");
				return;
			}
			string error = Make(name);
			if (error != null)
			{
				HttpServer.WriteText(context, 404, error);
				return;
			}
			HttpServer.WriteBytes(context, 200, ext == ".wav" ? "audio/wav" : "text/plain; charset=utf-8", File.ReadAllBytes(Path.Combine(dir, name + ext)));
		}

		// Makes the files of a word name unless they are there; null when done, else what failed.
		public string Make(string name)
		{
			if (!NamePattern.IsMatch(name))
			{
				return "Bad word name " + name;
			}
			string wav = Path.Combine(dir, name + ".wav");
			string dur = Path.Combine(dir, name + ".dur");
			lock (locks.GetOrAdd(name, _ => new object()))
			{
				if (File.Exists(wav) && File.Exists(dur))
				{
					return null;
				}
				string word = name.StartsWith("id-") ? store.Read(d => Lexicon.WordOf(d, int.Parse(name.Substring(3)))) : name.Substring(2);
				if (word == null)
				{
					return "Unknown word " + name;
				}
				word = word.Replace("[", "").Replace("]", "");
				string tmp = wav + ".tmp";
				string output;
				if (Espeak("-v ru -w \"" + tmp + "\" \"" + word + "\"", out output) != 0 || !File.Exists(tmp))
				{
					return "espeak-ng failed on " + word + ": " + output;
				}
				string phonemes;
				if (Espeak("-v ru -q -x \"" + word + "\"", out phonemes) != 0)
				{
					return "espeak-ng failed on " + word + ": " + phonemes;
				}
				File.WriteAllText(dur, Durations(File.ReadAllBytes(tmp), Phonemes(phonemes)), new UTF8Encoding(false));
				if (File.Exists(wav))
				{
					File.Delete(wav);
				}
				File.Move(tmp, wav);
				return null;
			}
		}

		static int Espeak(string arguments, out string output)
		{
			ProcessStartInfo start = new ProcessStartInfo("espeak-ng", arguments)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				StandardOutputEncoding = Encoding.UTF8
			};
			try
			{
				using (Process p = Process.Start(start))
				{
					output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
					p.WaitForExit();
					return p.ExitCode;
				}
			}
			catch (System.ComponentModel.Win32Exception e)
			{
				output = e.Message;
				return -1;
			}
		}

		// The phonemes of espeak-ng's -x mnemonics, e.g. "p@-r;iv;'et" -> p @ r i v e t: stress and palatal marks dropped.
		static List<string> Phonemes(string mnemonics)
		{
			List<string> list = new List<string>();
			foreach (char c in mnemonics)
			{
				if (char.IsLetterOrDigit(c) || c == '@' || c == '&')
				{
					list.Add(c.ToString());
				}
			}
			return list;
		}

		// "<end time> <phoneme>" lines: the voiced part of the 16-bit PCM audio shared out, a vowel twice a consonant.
		static string Durations(byte[] wav, List<string> phonemes)
		{
			int rate = BitConverter.ToInt32(wav, 24);
			int data = 12;
			while (data + 8 <= wav.Length && Encoding.ASCII.GetString(wav, data, 4) != "data")
			{
				data += 8 + BitConverter.ToInt32(wav, data + 4);
			}
			data += 8;
			int first = -1, last = -1;
			for (int i = data, n = 0; i + 1 < wav.Length; i += 2, n++)
			{
				if (Math.Abs((int)BitConverter.ToInt16(wav, i)) > Threshold)
				{
					if (first < 0)
					{
						first = n;
					}
					last = n;
				}
			}
			double length = (double)(wav.Length - data) / 2 / rate;
			double start = first < 0 ? 0 : (double)first / rate;
			double end = last < 0 ? length : (double)last / rate;
			int total = 0;
			foreach (string p in phonemes)
			{
				total += Vowels.Contains(p) ? 2 : 1;
			}
			List<string> lines = new List<string>();
			int done = 0;
			foreach (string p in phonemes)
			{
				done += Vowels.Contains(p) ? 2 : 1;
				// The last phoneme lasts to the end of the audio, so that the app's lip-sync has a phoneme until the word's sound ends.
				double time = done == total ? length : start + (end - start) * done / total;
				lines.Add(time.ToString("0.000", CultureInfo.InvariantCulture) + " " + p);
			}
			return string.Join("\n", lines);
		}
	}
}
