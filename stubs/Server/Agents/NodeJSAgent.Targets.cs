// The NodeJS agent's user data: the user's targets (StoreData.targets[login], a list), each with the roots of its word weighed against the user's stored words.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class NodeJSAgent : Agent
	{
		// {} -> {"response":{dialogStateFlag, questionIndex, userData:[], userTargets:[...]}}: the targets with their roots computed now.
		public string getUserData(Job job)
		{
			JArray targets = Store.Read(d =>
			{
				List<WordUse> uses = UserWords.Uses(d, job.Login);
				return new JArray(Targets(d, job.Login).Select(t => Target((JObject)t, uses)));
			});
			return Response(new JObject { ["dialogStateFlag"] = 0, ["questionIndex"] = 0, ["userData"] = new JArray(), ["userTargets"] = targets });
		}

		// {"target":"..."} -> {"response":"OK"}; a target of the same name (any case) is refused.
		public string addNewTarget(Job job)
		{
			string target = ((string)job.Data["target"] ?? "").Trim();
			if (target.Length == 0)
				throw new JobError("Пустая цель");
			Store.Change(d =>
			{
				JArray list = Targets(d, job.Login);
				if (list.Any(t => string.Equals((string)t["target"], target, StringComparison.OrdinalIgnoreCase)))
					throw new JobError("Цель должна быть уникальной!");
				list.Add(new JObject
				{
					["target"] = target,
					["state"] = 0,
					["startDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
					["finishDate"] = "",
					["questionIndex"] = 0,
					["questions"] = new JArray()
				});
			});
			return Response("OK");
		}

		// {"target":"...","state":n} -> {"response":"OK"}: the target's state; -1 removes it.
		public string setTargetStatus(Job job)
		{
			string target = (string)job.Data["target"] ?? "";
			int state = (int?)job.Data["state"] ?? 0;
			Store.Change(d =>
			{
				JArray list = Targets(d, job.Login);
				JToken found = list.FirstOrDefault(t => string.Equals((string)t["target"], target, StringComparison.OrdinalIgnoreCase));
				if (found == null)
					throw new JobError("Нет цели " + target);
				if (state == -1)
					found.Remove();
				else
					found["state"] = state;
			});
			return Response("OK");
		}

		public static JArray Targets(StoreData d, string login)
		{
			JToken list;
			if (!d.targets.TryGetValue(login.ToLowerInvariant(), out list) || !(list is JArray))
				d.targets[login.ToLowerInvariant()] = list = new JArray();
			return (JArray)list;
		}

		// A stored target as the app's DC_UserTarget: each root letter of its word, its share of the word, and the user's words that hold it.
		static JObject Target(JObject stored, List<WordUse> uses)
		{
			string word = ((string)stored["target"]).ToLowerInvariant();
			List<char> letters = word.Where(c => RootCatalog.Letters.IndexOf(c) >= 0).ToList();
			JArray roots = new JArray();
			int found = 0;
			foreach (char c in letters.Distinct())
			{
				string root = c.ToString();
				string weight = Percent(100.0 * letters.Count(l => l == c) / letters.Count);
				int freq = RootCatalog.Frequency(root, uses);
				JArray info = new JArray(new JObject { ["lemma"] = word, ["infoLemma"] = word, ["coeff"] = double.Parse(weight, CultureInfo.InvariantCulture) });
				foreach (string w in RootCatalog.Words(root, uses).Where(w => w != word).Take(3))
				{
					double share = 100.0 * uses.Count(u => u.Word == w) / uses.Count;
					info.Add(new JObject { ["lemma"] = w, ["infoLemma"] = w, ["coeff"] = Math.Round(share, 1) });
				}
				if (freq > 0)
					found++;
				roots.Add(new JObject { ["root"] = root, ["freq"] = freq.ToString(CultureInfo.InvariantCulture), ["weight"] = weight, ["rootInfo"] = info });
			}
			JArray questions = (JArray)stored["questions"] ?? new JArray();
			int answered = questions.Count(q => !string.IsNullOrEmpty((string)q["answer"]));
			JObject target = (JObject)stored.DeepClone();
			target["roots"] = roots;
			target["flagUpdated"] = 0;
			target["progress"] = Percent(roots.Count == 0 ? 0 : 100.0 * found / roots.Count);
			target["estimate"] = Percent(questions.Count == 0 ? 0 : 100.0 * answered / questions.Count);
			return target;
		}

		static string Percent(double value)
		{
			return Math.Round(value, 1).ToString("0.0", CultureInfo.InvariantCulture);
		}
	}
}
