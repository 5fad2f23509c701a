// The Dialog agent's analysis texts of the statistics page (conclusions, advices, prognosis), computed from the user's stored words.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class Dialog : Agent
	{
		// {"begin":"..","end":".."} (empty: all time) -> {hex_statInfo, hex_name, hex_info, result:[..]}: what the words say.
		public string getConclusions(Job job)
		{
			return Analysis(job, (shares, uses) => shares.Take(5).Select(s =>
				"Корень «" + s.Key + "» (" + RootCatalog.Sound(s.Key[0]) + ") — " + Percent(s.Value) + ", например: " + string.Join(", ", RootCatalog.Words(s.Key, uses).Take(3))),
				"Выводы по вашим словам");
		}

		// The same request -> the roots the user uses least or not at all, to use more.
		public string getAdvices(Job job)
		{
			return Analysis(job, (shares, uses) =>
			{
				List<string> unused = RootCatalog.Letters.Where(c => char.IsLower(c) && !shares.Any(s => s.Key[0] == c)).Select(c => "«" + c + "»").ToList();
				List<string> advice = shares.Skip(Math.Max(0, shares.Count - 3)).Reverse().Select(s => "Употребляйте чаще слова с корнем «" + s.Key + "»: сейчас " + Percent(s.Value)).ToList();
				if (unused.Count > 0)
					advice.Add("В ваших словах нет корней " + string.Join(", ", unused));
				return advice;
			}, "Советы");
		}

		// The same request -> how the shares of the roots changed from the first half of the words to the second.
		public string getPrognosis(Job job)
		{
			return Analysis(job, (shares, uses) =>
			{
				List<WordUse> sorted = uses.OrderBy(u => u.Time).ToList();
				if (sorted.Count < 4)
					return new List<string> { "Для прогноза нужно больше слов" };
				Dictionary<string, double> first = Shares(sorted.Take(sorted.Count / 2).ToList()).ToDictionary(s => s.Key, s => s.Value);
				Dictionary<string, double> second = Shares(sorted.Skip(sorted.Count / 2).ToList()).ToDictionary(s => s.Key, s => s.Value);
				return RootCatalog.Letters.Select(c => c.ToString())
					.Select(r => new { r, a = first.ContainsKey(r) ? first[r] : 0, b = second.ContainsKey(r) ? second[r] : 0 })
					.Where(x => x.a != x.b).OrderByDescending(x => Math.Abs(x.b - x.a)).Take(3)
					.Select(x => "Доля корня «" + x.r + "» " + (x.b > x.a ? "растёт" : "падает") + ": " + Percent(x.a) + " → " + Percent(x.b))
					.DefaultIfEmpty("Доли корней не меняются").ToList();
			}, "Прогноз");
		}

		string Analysis(Job job, Func<List<KeyValuePair<string, double>>, List<WordUse>, IEnumerable<string>> texts, string title)
		{
			JObject q = job.Data;
			List<WordUse> uses = Store.Read(d => UserWords.Uses(d, job.Login, UserWords.ParseTime((string)q["begin"]), UserWords.ParseTime((string)q["end"])));
			List<KeyValuePair<string, double>> shares = Shares(uses);
			JObject answer = new JObject { ["hex_info"] = title };
			if (shares.Count == 0)
			{
				answer["hex_statInfo"] = "Нет сохранённых слов за этот период";
				answer["hex_name"] = "";
				answer["result"] = new JArray();
				return answer.ToString(Newtonsoft.Json.Formatting.None);
			}
			answer["hex_statInfo"] = "Слов: " + uses.Count + " (разных: " + uses.Select(u => u.Word).Distinct().Count() + "), корней: " + shares.Count + " из " + RootCatalog.Letters.Length;
			answer["hex_name"] = "Ведущие корни: " + string.Join(", ", shares.Take(3).Select(s => "«" + s.Key + "»"));
			answer["result"] = new JArray(texts(shares, uses));
			return answer.ToString(Newtonsoft.Json.Formatting.None);
		}

		// Each root letter's share of all root letters in the words, largest first.
		static List<KeyValuePair<string, double>> Shares(List<WordUse> uses)
		{
			Dictionary<string, int> freq = RootCatalog.Letters.Select(c => c.ToString()).ToDictionary(r => r, r => RootCatalog.Frequency(r, uses));
			double total = freq.Values.Sum();
			return freq.Where(f => f.Value > 0).OrderByDescending(f => f.Value).ThenBy(f => RootCatalog.Id(f.Key))
				.Select(f => new KeyValuePair<string, double>(f.Key, f.Value / total)).ToList();
		}

		static string Percent(double share)
		{
			return Math.Round(share * 100) + "%";
		}
	}
}
