// Stand-in of the NodeJS agent: settings (defaults of Data/default-settings.json, overridden by the user's own), friends, avatars and the word-group check, from the store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class NodeJSAgent : Agent
	{
		// The host the clients connect to: the part after @ of every roster name.
		public const string Domain = "localhost";

		public static readonly string DefaultSettingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "default-settings.json");

		// {"agent":"Client"|"Dialog"} -> {"response":[{"agent":..., "settings":[{id, name, description, value_type, values}]}]}
		public string getSettings(Job job)
		{
			string agent = (string)job.Data["agent"] ?? "";
			List<SettingItem> items = DefaultSettings(agent);
			List<SettingItem> own = Store.Read(d => d.settings.ContainsKey(job.Login + "/" + agent) ? d.settings[job.Login + "/" + agent].ToList() : new List<SettingItem>());
			foreach (SettingItem item in own)
			{
				int i = items.FindIndex(s => s.name == item.name);
				if (i >= 0)
					items[i] = item;
				else
					items.Add(item);
			}
			return Response(new[] { new JObject { ["agent"] = agent, ["settings"] = JArray.FromObject(items) } });
		}

		// The settings every user of an agent starts with; "values" written there as JSON is sent as its JSON text.
		static List<SettingItem> DefaultSettings(string agent)
		{
			JObject all = JObject.Parse(File.ReadAllText(DefaultSettingsFile));
			List<SettingItem> items = new List<SettingItem>();
			foreach (JObject o in (JArray)all[agent] ?? new JArray())
			{
				JToken values = o["values"];
				items.Add(new SettingItem
				{
					id = (int)o["id"],
					name = (string)o["name"],
					description = (string)o["description"],
					value_type = (string)o["value_type"],
					values = values.Type == JTokenType.String ? (string)values : values.ToString(Formatting.None)
				});
			}
			return items;
		}

		// {} -> {"response":[{updateDate, groupId, name, rosterName, status}]}: the assistant and the user's friends and requests, statuses named as the app's UserStatus.
		public string getFriends(Job job)
		{
			JArray list = new JArray(new JObject { ["updateDate"] = null, ["groupId"] = 0, ["name"] = Store.SystemLogin, ["rosterName"] = Store.SystemLogin + "@" + Domain, ["status"] = "System" });
			Store.Read(d =>
			{
				foreach (FriendRecord f in d.friends.Where(f => f.owner == job.Login))
				{
					UserRecord friend = Store.FindUser(d, f.friend);
					list.Add(new JObject
					{
						["updateDate"] = string.IsNullOrEmpty(f.updateDate) ? null : f.updateDate,
						["groupId"] = f.groupId,
						["name"] = friend != null ? friend.name : f.friend,
						["rosterName"] = f.friend + "@" + Domain,
						["status"] = f.status
					});
				}
				return 0;
			});
			return Response(list);
		}

		// {"userNames":"a,b,c"} -> {"response":[{username, avatarhash, big_avatarhash, mini_avatarhash}]}, "" where a user has no avatar.
		public string getAvatarHashes(Job job)
		{
			string[] names = ((string)job.Data["userNames"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			JArray list = new JArray();
			Store.Read(d =>
			{
				foreach (string name in names)
				{
					AvatarRecord a;
					d.avatars.TryGetValue(name, out a);
					list.Add(new JObject
					{
						["username"] = name,
						["avatarhash"] = a != null ? a.avatarhash ?? "" : "",
						["big_avatarhash"] = a != null ? a.big_avatarhash ?? "" : "",
						["mini_avatarhash"] = a != null ? a.avatarhash ?? "" : ""
					});
				}
				return 0;
			});
			return Response(list);
		}

		// {"username":"a"} -> {"response":"<base64 small image or empty>"}
		public string getAvatar(Job job)
		{
			string name = (string)job.Data["username"] ?? "";
			return Response(Store.Read(d => d.avatars.ContainsKey(name) ? d.avatars[name].avatar ?? "" : ""));
		}

		// {"username":"a"} -> {"response":"<base64 big image or empty>"}
		public string getBigAvatar(Job job)
		{
			string name = (string)job.Data["username"] ?? "";
			return Response(Store.Read(d => d.avatars.ContainsKey(name) ? d.avatars[name].big_avatar ?? "" : ""));
		}

		// {"mini_avatar", "mini_avatarHash", "big_avatar", "big_avatarHash"}: the user's new avatar (base64 JPEGs and their SHA-1 hex).
		public string setAvatar(Job job)
		{
			JObject data = job.Data;
			AvatarRecord a = new AvatarRecord
			{
				avatar = (string)data["mini_avatar"] ?? "",
				avatarhash = (string)data["mini_avatarHash"] ?? "",
				big_avatar = (string)data["big_avatar"] ?? "",
				big_avatarhash = (string)data["big_avatarHash"] ?? ""
			};
			Store.Change(d => d.avatars[job.Login] = a);
			return Response("OK");
		}

		// {} (the idle and logout check: any answer will do) or {"lemmas":["word"]} -> {"response":{"groups":[{group, canBeTarget}]}}:
		// a lemma's group is the friend group of its first root letter (Root_<id>), none (0, not a target) for a word without one.
		public string getLemmasSynGroup(Job job)
		{
			JArray groups = new JArray();
			foreach (JToken lemma in (JArray)job.Data["lemmas"] ?? new JArray())
			{
				string root = RootCatalog.RootOfWord((string)lemma ?? "");
				int group = root.Length > 0 ? RootCatalog.Id(root.Substring(0, 1)) : 0;
				groups.Add(new JObject { ["group"] = group, ["canBeTarget"] = group > 0 });
			}
			return Response(new JObject { ["groups"] = groups });
		}
	}
}
