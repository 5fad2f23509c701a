// The backend stand-in's data: users, friends, groups, settings, messages, avatars, targets, rules and word statistics in one JSON file of the data folder, saved on every change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public class UserRecord
	{
		public string login;
		public string password;
		public string name;
		public string email;
		public string roles = "USER";
		public bool active = true;
		public string activationCode;
		public DateTime activationCodeDate;
		public string registered;
		public int sex;
		public string birthday;
		public string homeTown;
		public string country;
		public string city;
		public string lastLogin;
		public string os;
		public string release;
	}

	public class FriendRecord
	{
		public string owner;
		public string friend;
		public string status;
		public int groupId;
		public string updateDate;
	}

	public class SettingItem
	{
		public int id;
		public string name;
		public string description;
		public string value_type;
		public string values;
	}

	public class MessageRecord
	{
		public string from;
		public string to;
		public string subject;
		public string body;
		public string date;
	}

	// A user's avatar: the small image (avatar) and the big one, base64, with the SHA-1 hex the client sent for each.
	public class AvatarRecord
	{
		public string avatar;
		public string avatarhash;
		public string big_avatar;
		public string big_avatarhash;
	}

	public partial class StoreData
	{
		public Dictionary<string, UserRecord> users = new Dictionary<string, UserRecord>();
		public List<FriendRecord> friends = new List<FriendRecord>();
		public Dictionary<string, JToken> groups = new Dictionary<string, JToken>();
		// A user's own settings by "<login>/<agent>"; they override the defaults of Data/default-settings.json by name.
		public Dictionary<string, List<SettingItem>> settings = new Dictionary<string, List<SettingItem>>();
		public List<MessageRecord> messages = new List<MessageRecord>();
		public Dictionary<string, AvatarRecord> avatars = new Dictionary<string, AvatarRecord>();
		public Dictionary<string, JToken> targets = new Dictionary<string, JToken>();
		public List<JToken> rules = new List<JToken>();
		public Dictionary<string, JToken> wordStats = new Dictionary<string, JToken>();
	}

	public class Store : IXmppDirectory
	{
		public static readonly TimeSpan CodeLifetime = TimeSpan.FromHours(1);
		// The assistant: every user's contact, spoken for by the Dialog agent.
		public const string SystemLogin = "system";

		readonly string path;
		readonly object sync = new object();
		StoreData data;

		public Store(string dataDir)
		{
			Directory.CreateDirectory(dataDir);
			path = Path.Combine(dataDir, "store.json");
			data = File.Exists(path) ? JsonConvert.DeserializeObject<StoreData>(File.ReadAllText(path)) : new StoreData();
		}

		// Runs a change under the store's lock and saves the file.
		public void Change(Action<StoreData> change)
		{
			lock (sync)
			{
				change(data);
				string tmp = path + ".tmp";
				File.WriteAllText(tmp, JsonConvert.SerializeObject(data, Formatting.Indented));
				if (File.Exists(path))
					File.Delete(path);
				File.Move(tmp, path);
			}
		}

		public T Read<T>(Func<StoreData, T> read)
		{
			lock (sync)
			{
				return read(data);
			}
		}

		public UserRecord FindUser(string login)
		{
			return Read(d => FindUser(d, login));
		}

		public static UserRecord FindUser(StoreData d, string login)
		{
			UserRecord user;
			return login != null && d.users.TryGetValue(login.ToLowerInvariant(), out user) ? user : null;
		}

		// The user's password, or an activation code issued less than an hour ago, opens the account.
		public static bool PasswordMatches(UserRecord user, Func<string, bool> check)
		{
			if (check(user.password))
				return true;
			return !string.IsNullOrEmpty(user.activationCode) && DateTime.UtcNow - user.activationCodeDate < CodeLifetime && check(user.activationCode);
		}

		public bool CheckPassword(string login, string password)
		{
			UserRecord user = FindUser(login);
			return user != null && user.active && PasswordMatches(user, p => p == password);
		}

		public IEnumerable<string[]> Roster(string login)
		{
			return Read(d =>
			{
				List<string[]> rows = new List<string[]> { new[] { SystemLogin, SystemLogin, "both" } };
				foreach (FriendRecord f in d.friends)
				{
					// A removed or cancelled record leaves the roster, so the push removes the contact.
					if (f.owner != login || f.status == "None" || f.status == "Remove")
						continue;
					UserRecord friend = FindUser(d, f.friend);
					string subscription = f.status == "Friend" || f.status == "Confirm" ? "both" : "none";
					rows.Add(new[] { f.friend, friend != null && !string.IsNullOrEmpty(friend.name) ? friend.name : f.friend, subscription });
				}
				return rows;
			});
		}
	}
}
