// Storage of the XMPP server stand-in: the message archive and the messages kept for offline users, as JSON files in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

public class XmppStore
{
	public class ArchivedMessage
	{
		public string From;
		public string To;
		public DateTime Time;
		public string Body;
	}

	public class OfflineStanza
	{
		public string To;
		public string FromLogin;
		public string FromResource;
		public DateTime Time;
		public string Xml;
	}

	readonly object sync = new object();
	readonly string archivePath;
	readonly string offlinePath;
	readonly List<ArchivedMessage> archive;
	readonly List<OfflineStanza> offline;

	public XmppStore(string dataDir)
	{
		Directory.CreateDirectory(dataDir);
		archivePath = Path.Combine(dataDir, "xmpp_archive.json");
		offlinePath = Path.Combine(dataDir, "xmpp_offline.json");
		archive = Load<ArchivedMessage>(archivePath);
		offline = Load<OfflineStanza>(offlinePath);
	}

	static List<T> Load<T>(string path)
	{
		if (!File.Exists(path))
		{
			return new List<T>();
		}
		return JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) ?? new List<T>();
	}

	static void Save<T>(string path, List<T> items)
	{
		string temp = path + ".tmp";
		File.WriteAllText(temp, JsonConvert.SerializeObject(items, Formatting.Indented));
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		File.Move(temp, path);
	}

	public void Archive(string from, string to, string body)
	{
		lock (sync)
		{
			DateTime now = DateTime.UtcNow;
			// Times stay increasing so that a collection's first message is also its earliest.
			if (archive.Count > 0 && archive[archive.Count - 1].Time >= now)
			{
				now = archive[archive.Count - 1].Time.AddTicks(10);
			}
			archive.Add(new ArchivedMessage { From = from, To = to, Time = now, Body = body });
			Save(archivePath, archive);
		}
	}

	static bool Same(string a, string b)
	{
		return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
	}

	static string Partner(ArchivedMessage m, string login)
	{
		return Same(m.From, login) ? m.To : m.From;
	}

	// Collections of a user's archive: one per partner and UTC day, starting at its first message.
	// partner null means every partner. Each result is {partner login, start}.
	public List<KeyValuePair<string, DateTime>> Collections(string login, string partner)
	{
		lock (sync)
		{
			var result = new List<KeyValuePair<string, DateTime>>();
			var seen = new HashSet<string>();
			foreach (ArchivedMessage m in archive)
			{
				if (!Same(m.From, login) && !Same(m.To, login))
				{
					continue;
				}
				string other = Partner(m, login);
				if (partner != null && !Same(other, partner))
				{
					continue;
				}
				string key = other.ToLowerInvariant() + "|" + m.Time.ToString("yyyyMMdd");
				if (seen.Add(key))
				{
					result.Add(new KeyValuePair<string, DateTime>(other, m.Time));
				}
			}
			return result;
		}
	}

	// The messages of the collection of login and partner on the UTC day of start.
	public List<ArchivedMessage> Collection(string login, string partner, DateTime start)
	{
		lock (sync)
		{
			return archive.Where(m => m.Time.Date == start.Date
				&& ((Same(m.From, login) && Same(m.To, partner)) || (Same(m.From, partner) && Same(m.To, login)))).ToList();
		}
	}

	public void AddOffline(string to, string fromLogin, string fromResource, string xml)
	{
		lock (sync)
		{
			offline.Add(new OfflineStanza { To = to, FromLogin = fromLogin, FromResource = fromResource, Time = DateTime.UtcNow, Xml = xml });
			Save(offlinePath, offline);
		}
	}

	public List<OfflineStanza> Offline(string to)
	{
		lock (sync)
		{
			return offline.Where(o => Same(o.To, to)).ToList();
		}
	}

	public List<OfflineStanza> TakeOffline(string to)
	{
		lock (sync)
		{
			List<OfflineStanza> taken = offline.Where(o => Same(o.To, to)).ToList();
			if (taken.Count > 0)
			{
				offline.RemoveAll(o => Same(o.To, to));
				Save(offlinePath, offline);
			}
			return taken;
		}
	}
}
