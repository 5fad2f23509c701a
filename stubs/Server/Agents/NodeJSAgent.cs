// Stand-in of the NodeJS agent: settings, friends and avatars from the store.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public class NodeJSAgent : Agent
	{
		public const string Domain = "localhost";

		// {"agent":"Client"|"Dialog"} -> {"response":[{"agent":..., "settings":[{id, name, description, value_type, values}]}]}
		public string getSettings(Job job)
		{
			string agent = (string)job.Data["agent"] ?? "";
			List<SettingItem> items = Store.Read(d => d.settings.ContainsKey(agent) ? d.settings[agent].ToList() : new List<SettingItem>());
			return Response(new[] { new JObject { ["agent"] = agent, ["settings"] = JArray.FromObject(items) } });
		}

		// {} -> {"response":[{updateDate, groupId, name, rosterName, status}]}: the assistant and the user's friends and requests.
		public string getFriends(Job job)
		{
			JArray list = new JArray(new JObject { ["updateDate"] = "", ["groupId"] = 0, ["name"] = Store.SystemLogin, ["rosterName"] = Store.SystemLogin + "@" + Domain, ["status"] = "System" });
			Store.Read(d =>
			{
				foreach (FriendRecord f in d.friends.Where(f => f.owner == job.Login))
				{
					UserRecord friend = Store.FindUser(d, f.friend);
					list.Add(new JObject { ["updateDate"] = f.updateDate ?? "", ["groupId"] = f.groupId, ["name"] = friend != null ? friend.name : f.friend, ["rosterName"] = f.friend + "@" + Domain, ["status"] = f.status });
				}
				return 0;
			});
			return Response(list);
		}

		// {"userNames":"a,b,c"} -> {"response":[{username, avatarhash, big_avatarhash, mini_avatarhash}]}, "" where a user has no avatar.
		public string getAvatarHashes(Job job)
		{
			string[] names = ((string)job.Data["userNames"] ?? "").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
			JArray list = new JArray();
			Store.Read(d =>
			{
				foreach (string name in names)
				{
					AvatarRecord a;
					string hash = d.avatars.TryGetValue(name, out a) ? a.avatarhash : "";
					list.Add(new JObject { ["username"] = name, ["avatarhash"] = hash, ["big_avatarhash"] = hash, ["mini_avatarhash"] = hash });
				}
				return 0;
			});
			return Response(list);
		}

		// {"username":"a"} -> {"response":"<base64 image or empty>"}
		public string getAvatar(Job job)
		{
			string name = (string)job.Data["username"] ?? "";
			return Response(Store.Read(d => d.avatars.ContainsKey(name) ? d.avatars[name].avatar : ""));
		}
	}
}
