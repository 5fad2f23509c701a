// Stand-in of the spell-check agent: hands the words to hunspell (Debian's hunspell with its Russian dictionary, hunspell-ru); words users added to their dictionary count as correct.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class SphinxJSAgent : Agent
	{
		// {"str":["word", ...], "limit":3} -> {"response":[{"word", "values":[{"word","id","rank"}]}]}: a correct word's values hold the word itself,
		// a misspelt word's its corrections, best first.
		public string getWordCorrection(Job job)
		{
			JObject data = job.Data;
			List<string> words = ((data["str"] as JArray) ?? new JArray()).Select(w => ((string)w ?? "").ToLowerInvariant()).ToList();
			int limit = (int?)data["limit"] ?? 3;
			Dictionary<string, LexiconWord> lexicon = Store.Read(d => d.lexicon.ToDictionary(w => w.Key, w => w.Value));
			Dictionary<string, List<string>> checks = Hunspell(words.Where(w => !lexicon.ContainsKey(w) || !lexicon[w].added).ToList());
			JArray response = new JArray();
			foreach (string w in words)
			{
				// Closest first; of equally close ones, the words users wrote, then those of the same length.
				List<string> values = checks.ContainsKey(w)
					? checks[w].OrderBy(v => Distance(w, v)).ThenBy(v => lexicon.ContainsKey(v) ? 0 : 1).ThenBy(v => Math.Abs(v.Length - w.Length)).Take(limit).ToList()
					: new List<string> { w };
				JArray list = new JArray();
				for (int i = 0; i < values.Count; i++)
				{
					list.Add(new JObject { ["word"] = values[i], ["id"] = lexicon.ContainsKey(values[i]) ? lexicon[values[i]].id.ToString() : "0", ["rank"] = i + 1 });
				}
				response.Add(new JObject { ["word"] = w, ["values"] = list });
			}
			return Response(response);
		}

		// Edits (insert, delete, change, swap of neighbours) from a to b.
		static int Distance(string a, string b)
		{
			int[,] d = new int[a.Length + 1, b.Length + 1];
			for (int i = 0; i <= a.Length; i++)
				d[i, 0] = i;
			for (int j = 0; j <= b.Length; j++)
				d[0, j] = j;
			for (int i = 1; i <= a.Length; i++)
			{
				for (int j = 1; j <= b.Length; j++)
				{
					d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
					if (i > 1 && j > 1 && a[i - 1] == b[j - 2] && a[i - 2] == b[j - 1])
						d[i, j] = Math.Min(d[i, j], d[i - 2, j - 2] + 1);
				}
			}
			return d[a.Length, b.Length];
		}

		// hunspell's answer for each word: the word itself when it is correct, else its suggestions (maybe none).
		static Dictionary<string, List<string>> Hunspell(List<string> words)
		{
			Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
			if (words.Count == 0)
				return result;
			ProcessStartInfo start = new ProcessStartInfo("hunspell", "-d ru_RU -a -i utf-8")
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				StandardOutputEncoding = Encoding.UTF8
			};
			string output;
			try
			{
				using (Process p = Process.Start(start))
				{
					using (System.IO.StreamWriter input = new System.IO.StreamWriter(p.StandardInput.BaseStream, new UTF8Encoding(false)))
					{
						foreach (string w in words)
							input.Write("^" + w + "\n");
					}
					output = p.StandardOutput.ReadToEnd();
					p.StandardError.ReadToEnd();
					p.WaitForExit();
				}
			}
			catch (System.ComponentModel.Win32Exception e)
			{
				throw new JobError("hunspell: " + e.Message);
			}
			// One block per word, ended by an empty line: "*" or "+ ROOT" correct, "& word n off: a, b" suggestions, "# word off" none.
			int index = 0;
			foreach (string line in output.Split('\n').Skip(1))
			{
				if (index >= words.Count)
					break;
				if (line.Length == 0)
				{
					index++;
					continue;
				}
				string w = words[index];
				if (line[0] == '*' || line[0] == '+' || line[0] == '-')
					result[w] = new List<string> { w };
				else if (line[0] == '&')
					result[w] = line.Substring(line.IndexOf(':') + 1).Split(',').Select(s => s.Trim().ToLowerInvariant()).Where(s => s.Length > 0).Distinct().ToList();
				else if (line[0] == '#')
					result[w] = new List<string>();
			}
			return result;
		}
	}
}
