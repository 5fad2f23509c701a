// A user's stored words (StoreData.wordStats[login] = {"word": ["yyyy-MM-dd HH:mm:ss" UTC of each use, ...]}): reading, adding, clearing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public class WordUse
	{
		public string Word;
		public DateTime Time;
	}

	public static class UserWords
	{
		public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

		// The words of a text, lower-cased.
		public static List<string> Split(string text)
		{
			return Regex.Matches(text ?? "", @"[\p{L}]+").Cast<Match>().Select(m => m.Value.ToLowerInvariant()).ToList();
		}

		// Every use of a word by the user, within [from, to] when given.
		public static List<WordUse> Uses(StoreData d, string login, DateTime? from = null, DateTime? to = null)
		{
			List<WordUse> uses = new List<WordUse>();
			JToken stats;
			if (login == null || !d.wordStats.TryGetValue(login.ToLowerInvariant(), out stats) || !(stats is JObject))
				return uses;
			foreach (JProperty p in ((JObject)stats).Properties())
			{
				IEnumerable<JToken> times = p.Value is JArray ? (JArray)p.Value : new JArray();
				foreach (JToken t in times)
				{
					DateTime time;
					if (!DateTime.TryParseExact((string)t, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
						continue;
					if ((from == null || time >= from) && (to == null || time <= to))
						uses.Add(new WordUse { Word = p.Name, Time = time });
				}
			}
			return uses;
		}

		// Adds one use of each word at the time given (UTC).
		public static void Add(StoreData d, string login, IEnumerable<string> words, DateTime utc)
		{
			login = login.ToLowerInvariant();
			JToken stats;
			if (!d.wordStats.TryGetValue(login, out stats) || !(stats is JObject))
				d.wordStats[login] = stats = new JObject();
			JObject o = (JObject)stats;
			string time = utc.ToString(TimeFormat, CultureInfo.InvariantCulture);
			foreach (string w in words)
			{
				if (!(o[w] is JArray))
					o[w] = new JArray();
				((JArray)o[w]).Add(time);
			}
		}

		public static void Clear(StoreData d, string login)
		{
			d.wordStats.Remove(login.ToLowerInvariant());
		}

		// A request's time ("yyyy-MM-dd HH:mm:ss", also with a T or a date alone), or null when empty or unreadable.
		public static DateTime? ParseTime(string text)
		{
			DateTime t;
			if (string.IsNullOrEmpty(text) || !DateTime.TryParse(text.Replace('T', ' '), CultureInfo.InvariantCulture, DateTimeStyles.None, out t))
				return null;
			return t;
		}
	}
}
