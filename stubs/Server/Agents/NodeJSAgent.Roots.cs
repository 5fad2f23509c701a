// The NodeJS agent's root jobs: the roots in 3D, root descriptions and usage, and the user's stored words, computed from the store.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class NodeJSAgent : Agent
	{
		// {"root_list":"брт"} -> {"response":[{root, id, stat, coord:{x,y,z}, parents:[{root, id, stat, coord}]}]}:
		// each root of the list with its shorter beginnings as parents ("бр", "б"), stat = its use in the user's words.
		public string getRoots3D(Job job)
		{
			List<string> roots = RootCatalog.SplitRootList((string)job.Data["root_list"] ?? "");
			List<WordUse> uses = Store.Read(d => UserWords.Uses(d, job.Login));
			JArray list = new JArray();
			foreach (string root in roots)
			{
				JObject item = Root3D(root, uses);
				JArray parents = new JArray();
				for (int n = root.Length - 1; n > 0; n--)
					parents.Add(Root3D(root.Substring(0, n), uses));
				item["parents"] = parents;
				list.Add(item);
			}
			return Response(list);
		}

		static JObject Root3D(string root, List<WordUse> uses)
		{
			return new JObject { ["root"] = root, ["id"] = RootCatalog.Id(root), ["stat"] = RootCatalog.Frequency(root, uses), ["coord"] = RootCatalog.Coord(root) };
		}

		// {"name":["а","б"]} or {"name":"а"} -> {"response":[{root, id, info, attr:{sound, main_stat, main_stat_info, ... }, info_compute}]}:
		// sound is each letter's sound, the other attributes the root's values in the catalogue; main_stat is the root's use and main_stat_info the user's words with it.
		public string getRootByName(Job job)
		{
			JToken name = job.Data["name"];
			IEnumerable<string> names = name is JArray ? name.Select(t => (string)t) : new[] { (string)name ?? "" };
			List<WordUse> uses = Store.Read(d => UserWords.Uses(d, job.Login));
			JArray list = new JArray();
			foreach (string root in names.Where(r => r.Length > 0 && RootCatalog.Id(r) > 0))
			{
				List<string> words = RootCatalog.Words(root, uses);
				int freq = RootCatalog.Frequency(root, uses);
				JObject attr = new JObject();
				foreach (string a in new[] { "kinetics", "direction", "dimention", "mechanics", "phycology", "emotion", "whole_part", "mechanics2", "body", "instinct" })
					attr[a] = new JArray(RootCatalog.Attribute(root, a));
				attr["sound"] = new JArray(root.Select(c => RootCatalog.Sound(c)));
				attr["main_stat"] = new JArray(freq.ToString());
				attr["main_stat_info"] = new JArray(words.Take(10));
				list.Add(new JObject
				{
					["id"] = RootCatalog.Id(root),
					["root"] = root,
					["info"] = RootCatalog.Info(root, uses),
					["attr"] = attr,
					["info_compute"] = freq + " / " + uses.Count
				});
			}
			return Response(list);
		}

		// {"begin":"yyyy-MM-dd HH:mm:ss","end":"..."[,"userName":"b"]} (UTC) -> {"response":[{root, rootId, freq, value}]}:
		// each root letter used in the words of the user (or of userName) stored within the period, value its share of all.
		public string getUserRootStat(Job job)
		{
			JObject q = job.Data;
			string login = string.IsNullOrEmpty((string)q["userName"]) ? job.Login : (string)q["userName"];
			List<WordUse> uses = Store.Read(d => UserWords.Uses(d, login, UserWords.ParseTime((string)q["begin"]), UserWords.ParseTime((string)q["end"])));
			List<JObject> items = new List<JObject>();
			int total = 0;
			foreach (char c in RootCatalog.Letters)
			{
				int freq = RootCatalog.Frequency(c.ToString(), uses);
				total += freq;
				if (freq > 0)
					items.Add(new JObject { ["root"] = c.ToString(), ["rootId"] = RootCatalog.Id(c.ToString()).ToString(), ["freq"] = freq });
			}
			foreach (JObject item in items)
				item["value"] = (float)(int)item["freq"] / total;
			return Response(new JArray(items.OrderByDescending(i => (int)i["freq"])));
		}

		// {}: forgets the user's stored words.
		public string delUserWords(Job job)
		{
			int count = Store.Read(d => UserWords.Uses(d, job.Login).Count);
			Store.Change(d => UserWords.Clear(d, job.Login));
			return Response(count);
		}

		// {"login","date":"yyyy-MM-dd","textutf8":"..."}: stores the text's words as the user's, used on that date.
		public string addUserWords(Job job)
		{
			return Response(AddWords(Store, job));
		}

		// The words of a {"date","textutf8"} payload stored for the sender; answers how many.
		public static int AddWords(Store store, Job job)
		{
			JObject q = job.Data;
			List<string> words = UserWords.Split((string)q["textutf8"]);
			DateTime date = UserWords.ParseTime((string)q["date"]) ?? DateTime.UtcNow;
			store.Change(d => UserWords.Add(d, job.Login, words, date));
			return words.Count;
		}
	}
}
