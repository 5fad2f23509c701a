// Stand-in of the Koluchi NodeJS agent: a root's description (by name, or the root of a word), computed from the user's stored words.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class KoluchiNodeJSAgent : Agent
	{
		// {"name":"бр"} -> {"response":[{id, root, info, attr:{rel_group, rel_group_info}}]}, [] for no root.
		public string getRootByName(Job job)
		{
			return RootInfo(job, (string)job.Data["name"] ?? "");
		}

		// {"word":"брат"} -> as getRootByName, for the word's root.
		public string getWordsInfo(Job job)
		{
			List<string> words = UserWords.Split((string)job.Data["word"]);
			return RootInfo(job, words.Count > 0 ? RootCatalog.RootOfWord(words[0]) : "");
		}

		string RootInfo(Job job, string root)
		{
			JArray list = new JArray();
			if (root.Length > 0 && RootCatalog.Id(root) > 0)
			{
				List<WordUse> uses = Store.Read(d => UserWords.Uses(d, job.Login));
				List<string> words = RootCatalog.Words(root, uses).Take(10).ToList();
				list.Add(new JObject
				{
					["id"] = RootCatalog.Id(root),
					["root"] = root,
					["info"] = RootCatalog.Info(root, uses),
					["attr"] = new JObject
					{
						["rel_group"] = new JArray(words),
						["rel_group_info"] = new JArray(words.Select(w => RootCatalog.RootOfWord(w)))
					}
				});
			}
			return Response(list);
		}
	}
}
