// The backend stand-in's word roots: the app's 22 root letters, a root's id and 3D place, and the roots found in a user's stored words.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public static class RootCatalog
	{
		// The root letters in the order of the app's Lib.GetIDByRoot (id = index + 1).
		public const string Letters = "абгдеузхтйКлмнсНпцкршТ";
		// A root is at most this many letters (Statistic.CubeItemSelectByChar).
		public const int MaxLength = 4;

		static readonly string Vowels = "аеу";
		static readonly string Voiced = "бгдзлмнрй";

		// The root letters of a word in order, at most MaxLength: its root. The capital roots (К, Н, Т) are never found in a lower-cased word.
		public static string RootOfWord(string word)
		{
			string root = "";
			foreach (char c in word.ToLowerInvariant())
			{
				if (Letters.IndexOf(c) >= 0)
					root += c;
				if (root.Length == MaxLength)
					break;
			}
			return root;
		}

		// A root's id: its letter's id, or the letters' ids as digits of base 23 for a longer root; 0 for no root.
		public static int Id(string root)
		{
			int id = 0;
			foreach (char c in root)
			{
				int i = Letters.IndexOf(c);
				if (i < 0)
					return 0;
				id = id * 23 + i + 1;
			}
			return id;
		}

		// A letter's place on a sphere of radius 1000 (evenly spread in id order); a longer root sits at the sum of its letters' places.
		public static double[] Place(string root)
		{
			double[] p = new double[3];
			foreach (char c in root)
			{
				int i = Letters.IndexOf(c);
				double y = 1 - 2 * (i + 0.5) / Letters.Length;
				double r = Math.Sqrt(1 - y * y);
				double a = i * Math.PI * (3 - Math.Sqrt(5));
				p[0] += 1000 * r * Math.Cos(a);
				p[1] += 1000 * y;
				p[2] += 1000 * r * Math.Sin(a);
			}
			return p;
		}

		// {"x","y","z"} as whole numbers in text, as DC_Root3DCoords reads them.
		public static JObject Coord(string root)
		{
			double[] p = Place(root);
			return new JObject
			{
				["x"] = Math.Round(p[0]).ToString(CultureInfo.InvariantCulture),
				["y"] = Math.Round(p[1]).ToString(CultureInfo.InvariantCulture),
				["z"] = Math.Round(p[2]).ToString(CultureInfo.InvariantCulture)
			};
		}

		// How a letter sounds.
		public static string Sound(char c)
		{
			if (char.IsUpper(c))
				return "согласный «" + char.ToLowerInvariant(c) + "», заглавный корень";
			if (Vowels.IndexOf(c) >= 0)
				return "гласный";
			if (c == 'й')
				return "полугласный";
			return Voiced.IndexOf(c) >= 0 ? "звонкий согласный" : "глухой согласный";
		}

		// Each root letter's value of each attribute (kinetics, emotion, body ...), from Data/root-attributes.json.
		public static readonly Dictionary<string, Dictionary<string, string>> Attributes = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "root-attributes.json")));

		// A root's value of the attribute: its letters' values, joined by " + ".
		public static string Attribute(string root, string name)
		{
			return string.Join(" + ", root.Select(c => Attributes[c.ToString()][name]));
		}

		// The parts of a request's root list: up to MaxLength letters are one root, a longer list is one root a letter.
		public static List<string> SplitRootList(string list)
		{
			string letters = new string(list.Where(c => Letters.IndexOf(c) >= 0).ToArray());
			if (letters.Length == 0)
				return new List<string>();
			if (letters.Length <= MaxLength)
				return new List<string> { letters };
			return letters.Select(c => c.ToString()).Distinct().ToList();
		}

		// How often the root is used in the words: a letter counts each of its occurrences, a longer root each word whose root holds it.
		public static int Frequency(string root, IEnumerable<WordUse> uses)
		{
			int n = 0;
			foreach (WordUse u in uses)
			{
				string wordRoot = RootOfWord(u.Word);
				if (root.Length == 1)
					n += wordRoot.Count(c => c == root[0]);
				else if (wordRoot.Contains(root))
					n++;
			}
			return n;
		}

		// The distinct words whose root holds the root, most used first.
		public static List<string> Words(string root, IEnumerable<WordUse> uses)
		{
			return uses.Where(u => RootOfWord(u.Word).Contains(root)).GroupBy(u => u.Word).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).Select(g => g.Key).ToList();
		}

		// A root's description computed from the user's words, as the root info pages show it.
		public static string Info(string root, List<WordUse> uses)
		{
			List<string> words = Words(root, uses);
			string parts = root.Length > 1 ? " (" + string.Join(" + ", root.Select(c => c.ToString())) + ")" : " (" + Sound(root[0]) + ")";
			if (words.Count == 0)
				return "Корень «" + root + "»" + parts + ": в ваших словах не встречается";
			return "Корень «" + root + "»" + parts + ": " + Frequency(root, uses) + " раз в " + words.Count + " словах: " + string.Join(", ", words.Take(10));
		}
	}
}
