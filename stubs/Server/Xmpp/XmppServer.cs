// XMPP server of the backend stand-in (plain TCP, no TLS): logins, roster, presence, message routing with offline storage, the message archive, and the always-online "system" user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

public class XmppServer
{
	const string SystemLogin = "system";
	const string StanzaNs = "urn:ietf:params:xml:ns:xmpp-stanzas";
	const string RosterNs = "jabber:iq:roster";
	const string ArchiveNs = "urn:xmpp:archive";
	const string RsmNs = "http://jabber.org/protocol/rsm";
	const string OfflineNs = "http://jabber.org/protocol/offline";
	const string DiscoInfoNs = "http://jabber.org/protocol/disco#info";
	const string DiscoItemsNs = "http://jabber.org/protocol/disco#items";
	const string TimeFormat = "yyyy-MM-dd'T'HH:mm:ss.ffffff'Z'";

	readonly int port;
	readonly IXmppDirectory directory;
	readonly XmppStore store;
	readonly object sync = new object();
	readonly List<XmppConnection> connections = new List<XmppConnection>();
	TcpListener listener;

	// Raised for each message with a body sent to system: from login, "system", the body as sent.
	public event Action<string, string, string> MessageToSystem;

	public XmppServer(int port, string dataDir, IXmppDirectory directory)
	{
		this.port = port;
		this.directory = directory;
		store = new XmppStore(dataDir);
	}

	public void Start()
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Thread thread = new Thread(Accept);
		thread.IsBackground = true;
		thread.Start();
	}

	void Accept()
	{
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			new XmppConnection(this, client).Start();
		}
	}

	// Sends a chat message from system@<domain> to the user, kept for later if the user is offline.
	public void SendFromSystem(string toLogin, string body, string subject)
	{
		StringBuilder xml = new StringBuilder("<message type='chat' id='" + Guid.NewGuid().ToString("N") + "'>");
		if (!string.IsNullOrEmpty(subject))
		{
			xml.Append("<subject>" + Esc(subject) + "</subject>");
		}
		xml.Append("<body>" + Esc(body) + "</body></message>");
		store.Archive(SystemLogin, toLogin, body);
		Route(SystemLogin, null, toLogin, null, Element(xml.ToString()), true);
	}

	// Sends a chat message from system to each of the user's sessions but the newest one (the devices the user logged in on before), not kept offline.
	public void SendFromSystemToOlder(string toLogin, string body)
	{
		XmlElement message = Element("<message type='chat' id='" + Guid.NewGuid().ToString("N") + "'><body>" + Esc(body) + "</body></message>");
		lock (sync)
		{
			List<XmppConnection> sessions = Sessions(toLogin, false).ToList();
			foreach (XmppConnection target in sessions.Take(sessions.Count - 1))
			{
				target.Send(Address(message, SystemLogin, null, target));
			}
		}
	}

	// A presence subscription request from one user to another (kept while the other is offline), as a friend request brings.
	public void SendSubscribe(string fromLogin, string toLogin)
	{
		Route(fromLogin, null, toLogin, null, Element("<presence type='subscribe'/>"), true);
	}

	// Sends the user's changed roster items to each of their connections that asked for the roster.
	public void PushRoster(string login)
	{
		Dictionary<string, string[]> rows = RosterOf(login);
		lock (sync)
		{
			foreach (XmppConnection c in Sessions(login, false).Where(s => s.Roster != null))
			{
				foreach (string[] row in rows.Values)
				{
					string[] old;
					if (!c.Roster.TryGetValue(row[0].ToLowerInvariant(), out old) || old[1] != row[1] || old[2] != row[2])
					{
						c.Send(Iq("set", "push" + Guid.NewGuid().ToString("N"), c, "<query xmlns='" + RosterNs + "'>" + RosterItem(row, c.Domain) + "</query>"));
						if (c.Available && SharesTo(row) && !(old != null && SharesTo(old)))
						{
							SendPresencesOf(row[0], c);
						}
					}
				}
				foreach (string[] old in c.Roster.Values.Where(o => !rows.ContainsKey(o[0].ToLowerInvariant())).ToList())
				{
					c.Send(Iq("set", "push" + Guid.NewGuid().ToString("N"), c, "<query xmlns='" + RosterNs + "'><item jid='" + Esc(old[0] + "@" + c.Domain) + "' subscription='remove'/></query>"));
					if (c.Available && SharesTo(old))
					{
						c.Send("<presence type='unavailable' from='" + Esc(old[0] + "@" + c.Domain) + "' to='" + Esc(c.FullJid) + "'/>");
					}
				}
				c.Roster = rows;
			}
		}
	}

	internal bool CheckPassword(string login, string password)
	{
		return directory.CheckPassword(login, password);
	}

	internal void Bind(XmppConnection connection)
	{
		XmppConnection old;
		lock (sync)
		{
			old = connections.FirstOrDefault(c => Same(c.Login, connection.Login) && c.Resource == connection.Resource);
			connections.Remove(old);
			connection.Bound = true;
			connections.Add(connection);
		}
		if (old != null)
		{
			old.Replace();
		}
		Console.WriteLine("XMPP: " + connection.FullJid + " connected");
	}

	internal void Disconnected(XmppConnection connection)
	{
		bool wasAvailable;
		lock (sync)
		{
			if (!connections.Remove(connection))
			{
				return;
			}
			wasAvailable = connection.Available;
			connection.Available = false;
		}
		if (wasAvailable)
		{
			BroadcastPresence(connection, Element("<presence type='unavailable'/>"));
		}
	}

	internal void Handle(XmppConnection from, XmlElement stanza)
	{
		switch (stanza.LocalName)
		{
			case "message":
				OnMessage(from, stanza);
				break;
			case "presence":
				OnPresence(from, stanza);
				break;
			case "iq":
				OnIq(from, stanza);
				break;
		}
	}

	void OnMessage(XmppConnection from, XmlElement message)
	{
		string to = message.GetAttribute("to");
		string toLogin = Local(to);
		if (toLogin == null)
		{
			return;
		}
		XmlElement body = message["body"];
		if (message.GetAttribute("type") == "error")
		{
			Route(from.Login, from.Resource, toLogin, ResourceOf(to), message, false);
			return;
		}
		if (body != null)
		{
			store.Archive(from.Login, Same(toLogin, SystemLogin) ? SystemLogin : toLogin, body.InnerText);
		}
		if (Same(toLogin, SystemLogin))
		{
			Action<string, string, string> handler = MessageToSystem;
			if (body != null && handler != null)
			{
				handler(from.Login, SystemLogin, body.InnerText);
			}
			return;
		}
		Route(from.Login, from.Resource, toLogin, ResourceOf(to), message, body != null);
	}

	void OnPresence(XmppConnection from, XmlElement presence)
	{
		string type = presence.GetAttribute("type");
		string to = presence.GetAttribute("to");
		if (to != "")
		{
			string toLogin = Local(to);
			if (toLogin == null || Same(toLogin, SystemLogin))
			{
				return;
			}
			if (type == "subscribe" || type == "subscribed" || type == "unsubscribe" || type == "unsubscribed")
			{
				Route(from.Login, null, toLogin, null, presence, true);
			}
			else if (type == "" || type == "unavailable")
			{
				Route(from.Login, from.Resource, toLogin, ResourceOf(to), presence, false);
			}
			return;
		}
		if (type == "")
		{
			bool first;
			lock (sync)
			{
				first = !from.Available;
				from.Presence = presence.OuterXml;
			}
			BroadcastPresence(from, presence);
			if (first)
			{
				foreach (string[] row in RosterOf(from.Login).Values.Where(SharesTo))
				{
					SendPresencesOf(row[0], from);
				}
				lock (sync)
				{
					from.Available = true;
					foreach (XmppStore.OfflineStanza kept in store.TakeOffline(from.Login))
					{
						from.Send(Address(Element(kept.Xml), kept.FromLogin, kept.FromResource, from));
					}
				}
			}
		}
		else if (type == "unavailable")
		{
			lock (sync)
			{
				from.Available = false;
			}
			BroadcastPresence(from, presence);
		}
	}

	void OnIq(XmppConnection from, XmlElement iq)
	{
		string type = iq.GetAttribute("type");
		string id = iq.GetAttribute("id");
		string to = iq.GetAttribute("to");
		string toLogin = Local(to);
		if (toLogin != null && !Same(toLogin, from.Login))
		{
			// IQs for another user go to the named connection; results and errors need no answer.
			XmppConnection target;
			lock (sync)
			{
				target = Sessions(toLogin, false).FirstOrDefault(c => c.Resource == ResourceOf(to));
			}
			if (target != null)
			{
				target.Send(Address(iq, from.Login, from.Resource, target));
			}
			else if (type == "get" || type == "set")
			{
				from.Send(Error(iq, from));
			}
			return;
		}
		if (type != "get" && type != "set")
		{
			return;
		}
		XmlElement query = XmppConnection.FirstElement(iq);
		string ns = query == null ? "" : query.NamespaceURI;
		string name = query == null ? "" : query.LocalName;
		string node = query == null ? "" : query.GetAttribute("node");
		string reply = null;
		if (type == "get" && ns == RosterNs)
		{
			Dictionary<string, string[]> rows = RosterOf(from.Login);
			lock (sync)
			{
				from.Roster = rows;
			}
			reply = "<query xmlns='" + RosterNs + "'>" + string.Concat(rows.Values.Select(r => RosterItem(r, from.Domain))) + "</query>";
		}
		else if (type == "set" && ns == "urn:ietf:params:xml:ns:xmpp-session")
		{
			reply = "";
		}
		else if (type == "get" && ns == "urn:xmpp:ping")
		{
			reply = "";
		}
		else if (type == "get" && ns == DiscoInfoNs && node == "")
		{
			reply = "<query xmlns='" + DiscoInfoNs + "'><identity category='server' type='im' name='Program'/>"
				+ Features(DiscoInfoNs, DiscoItemsNs, OfflineNs, "msgoffline", "urn:xmpp:ping", "urn:xmpp:archive:manage") + "</query>";
		}
		else if (type == "get" && ns == DiscoInfoNs && node == OfflineNs)
		{
			reply = "<query xmlns='" + DiscoInfoNs + "' node='" + OfflineNs + "'><identity category='automation' type='message-list'/>"
				+ Features(OfflineNs) + "<x xmlns='jabber:x:data' type='result'><field var='FORM_TYPE' type='hidden'><value>" + OfflineNs
				+ "</value></field><field var='number_of_messages'><value>" + store.Offline(from.Login).Count + "</value></field></x></query>";
		}
		else if (type == "get" && ns == DiscoItemsNs && node == "")
		{
			reply = "<query xmlns='" + DiscoItemsNs + "'/>";
		}
		else if (type == "get" && ns == DiscoItemsNs && node == OfflineNs)
		{
			reply = "<query xmlns='" + DiscoItemsNs + "' node='" + OfflineNs + "'>"
				+ string.Concat(store.Offline(from.Login).Select(o => "<item jid='" + Esc(from.BareJid) + "' node='" + o.Time.Ticks
					+ "' name='" + Esc(o.FromLogin + "@" + from.Domain + (o.FromResource == null ? "" : "/" + o.FromResource)) + "'/>")) + "</query>";
		}
		else if (type == "get" && ns == OfflineNs && query["fetch", OfflineNs] != null)
		{
			foreach (XmppStore.OfflineStanza kept in store.TakeOffline(from.Login))
			{
				XmlElement stanza = Element(kept.Xml);
				XmlElement mark = stanza.OwnerDocument.CreateElement("offline", OfflineNs);
				XmlElement item = stanza.OwnerDocument.CreateElement("item", OfflineNs);
				item.SetAttribute("node", kept.Time.Ticks.ToString());
				mark.AppendChild(item);
				stanza.AppendChild(mark);
				from.Send(Address(stanza, kept.FromLogin, kept.FromResource, from));
			}
			reply = "";
		}
		else if (type == "set" && ns == OfflineNs && query["purge", OfflineNs] != null)
		{
			store.TakeOffline(from.Login);
			reply = "";
		}
		else if (type == "get" && ns == ArchiveNs && name == "list")
		{
			reply = ArchiveList(from, query);
		}
		else if (type == "get" && ns == ArchiveNs && name == "retrieve")
		{
			reply = ArchiveRetrieve(from, query);
		}
		from.Send(reply == null ? Error(iq, from) : Iq("result", id, from, reply, to));
	}

	// urn:xmpp:archive list: the user's collections with a partner (or with everyone), one per partner and UTC day.
	string ArchiveList(XmppConnection from, XmlElement list)
	{
		string with = list.GetAttribute("with");
		DateTime start = list.HasAttribute("start") ? ParseTime(list.GetAttribute("start")) : DateTime.MinValue;
		DateTime end = list.HasAttribute("end") ? ParseTime(list.GetAttribute("end")) : DateTime.MaxValue;
		List<KeyValuePair<string, DateTime>> all = store.Collections(from.Login, with == "" ? null : Local(with) ?? with)
			.Where(c => c.Value >= start && c.Value <= end).ToList();
		List<KeyValuePair<string, DateTime>> page = all.Take(Max(list, all.Count)).ToList();
		StringBuilder xml = new StringBuilder("<list xmlns='" + ArchiveNs + "'>");
		foreach (KeyValuePair<string, DateTime> c in page)
		{
			string partnerJid = with == "" ? c.Key + "@" + from.Domain : Bare(with);
			xml.Append("<chat with='" + Esc(partnerJid) + "' start='" + c.Value.ToString(TimeFormat, CultureInfo.InvariantCulture) + "'/>");
		}
		if (page.Count > 0)
		{
			xml.Append(Rsm(page[0].Value.ToString(TimeFormat, CultureInfo.InvariantCulture), page[page.Count - 1].Value.ToString(TimeFormat, CultureInfo.InvariantCulture), all.Count));
		}
		else
		{
			xml.Append("<set xmlns='" + RsmNs + "'><count>" + all.Count + "</count></set>");
		}
		return xml.Append("</list>").ToString();
	}

	// urn:xmpp:archive retrieve: the messages of one collection; "secs" counts from the collection's start.
	string ArchiveRetrieve(XmppConnection from, XmlElement retrieve)
	{
		string with = Bare(retrieve.GetAttribute("with"));
		string partner = Local(with);
		if (partner == null || !retrieve.HasAttribute("start"))
		{
			return null;
		}
		List<XmppStore.ArchivedMessage> all = store.Collection(from.Login, partner, ParseTime(retrieve.GetAttribute("start")));
		if (all.Count == 0)
		{
			return null;
		}
		List<XmppStore.ArchivedMessage> page = all.Take(Max(retrieve, all.Count)).ToList();
		DateTime start = all[0].Time;
		StringBuilder xml = new StringBuilder("<chat xmlns='" + ArchiveNs + "' with='" + Esc(with) + "' start='" + start.ToString(TimeFormat, CultureInfo.InvariantCulture) + "'>");
		foreach (XmppStore.ArchivedMessage m in page)
		{
			int secs = (int)(m.Time - start).TotalSeconds;
			if (Same(m.From, from.Login))
			{
				xml.Append("<to secs='" + secs + "'><body>" + Esc(m.Body) + "</body></to>");
			}
			else
			{
				xml.Append("<from secs='" + secs + "' jid='" + Esc(with) + "'><body>" + Esc(m.Body) + "</body></from>");
			}
		}
		xml.Append(Rsm("0", (page.Count - 1).ToString(), all.Count));
		return xml.Append("</chat>").ToString();
	}

	static int Max(XmlElement query, int count)
	{
		XmlElement set = query["set", RsmNs];
		XmlElement max = set == null ? null : set["max", RsmNs];
		int value;
		return max != null && int.TryParse(max.InnerText.Trim(), out value) ? value : count;
	}

	static string Rsm(string first, string last, int count)
	{
		return "<set xmlns='" + RsmNs + "'><first index='0'>" + Esc(first) + "</first><last>" + Esc(last) + "</last><count>" + count + "</count></set>";
	}

	static DateTime ParseTime(string text)
	{
		return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
	}

	// Delivers a stanza from fromLogin to toLogin: to the named resource if it is connected, else to every connection
	// with available presence; with none and keep set, it is stored and delivered at the next login.
	void Route(string fromLogin, string fromResource, string toLogin, string toResource, XmlElement stanza, bool keep)
	{
		lock (sync)
		{
			List<XmppConnection> targets = Sessions(toLogin, false).Where(c => c.Resource == toResource).ToList();
			if (targets.Count == 0)
			{
				targets = Sessions(toLogin, true).ToList();
			}
			foreach (XmppConnection target in targets)
			{
				target.Send(Address(stanza, fromLogin, fromResource, target));
			}
			if (targets.Count == 0 && keep)
			{
				XmlElement kept = (XmlElement)stanza.CloneNode(true);
				if (kept.LocalName == "message")
				{
					XmlElement delay = kept.OwnerDocument.CreateElement("x", "jabber:x:delay");
					delay.SetAttribute("stamp", DateTime.UtcNow.ToString("yyyyMMdd'T'HH:mm:ss", CultureInfo.InvariantCulture));
					delay.InnerText = "Offline Storage";
					kept.AppendChild(delay);
				}
				store.AddOffline(toLogin, fromLogin, fromResource, kept.OuterXml);
			}
		}
	}

	// Sends a user's presence to the friends who see it (subscription "from" or "both") and to the user's other connections.
	void BroadcastPresence(XmppConnection from, XmlElement presence)
	{
		List<string> watchers = RosterOf(from.Login).Values.Where(r => r[2] == "from" || r[2] == "both").Select(r => r[0]).ToList();
		List<XmppConnection> targets;
		lock (sync)
		{
			targets = watchers.SelectMany(w => Sessions(w, true)).Concat(Sessions(from.Login, true).Where(c => c != from)).ToList();
		}
		foreach (XmppConnection target in targets)
		{
			target.Send(Address(presence, from.Login, from.Resource, target));
		}
	}

	// Sends the presence of each available connection of friend to the target (system is always available).
	void SendPresencesOf(string friend, XmppConnection target)
	{
		if (Same(friend, SystemLogin))
		{
			target.Send("<presence from='" + Esc(SystemLogin + "@" + target.Domain) + "' to='" + Esc(target.FullJid) + "'/>");
			return;
		}
		List<XmppConnection> sources;
		lock (sync)
		{
			sources = Sessions(friend, true).ToList();
		}
		foreach (XmppConnection source in sources)
		{
			target.Send(Address(Element(source.Presence), source.Login, source.Resource, target));
		}
	}

	static bool SharesTo(string[] row)
	{
		return row[2] == "to" || row[2] == "both";
	}

	IEnumerable<XmppConnection> Sessions(string login, bool availableOnly)
	{
		return connections.Where(c => Same(c.Login, login) && (!availableOnly || c.Available));
	}

	Dictionary<string, string[]> RosterOf(string login)
	{
		Dictionary<string, string[]> rows = new Dictionary<string, string[]>();
		foreach (string[] row in directory.Roster(login))
		{
			rows[row[0].ToLowerInvariant()] = row;
		}
		return rows;
	}

	static string RosterItem(string[] row, string domain)
	{
		return "<item jid='" + Esc(row[0] + "@" + domain) + "' name='" + Esc(row[1]) + "' subscription='" + Esc(row[2]) + "'/>";
	}

	static string Features(params string[] names)
	{
		return string.Concat(names.Select(n => "<feature var='" + n + "'/>"));
	}

	// A copy of the stanza with from and to written in the target's domain.
	static string Address(XmlElement stanza, string fromLogin, string fromResource, XmppConnection target)
	{
		XmlElement copy = (XmlElement)stanza.CloneNode(true);
		copy.SetAttribute("from", fromLogin + "@" + target.Domain + (fromResource == null ? "" : "/" + fromResource));
		copy.SetAttribute("to", target.FullJid);
		return copy.OuterXml;
	}

	static string Iq(string type, string id, XmppConnection to, string content, string from = "")
	{
		return "<iq type='" + type + "'" + (id == "" ? "" : " id='" + Esc(id) + "'") + (from == "" ? "" : " from='" + Esc(from) + "'")
			+ " to='" + Esc(to.FullJid) + "'>" + content + "</iq>";
	}

	static string Error(XmlElement iq, XmppConnection to)
	{
		return Iq("error", iq.GetAttribute("id"), to, "<error type='cancel'><service-unavailable xmlns='" + StanzaNs + "'/></error>", iq.GetAttribute("to"));
	}

	static XmlElement Element(string xml)
	{
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(xml);
		return doc.DocumentElement;
	}

	static string Local(string jid)
	{
		int at = jid.IndexOf('@');
		int slash = jid.IndexOf('/');
		if (at < 0 || (slash >= 0 && slash < at))
		{
			return null;
		}
		return jid.Substring(0, at);
	}

	static string ResourceOf(string jid)
	{
		int slash = jid.IndexOf('/');
		return slash < 0 ? null : jid.Substring(slash + 1);
	}

	static string Bare(string jid)
	{
		int slash = jid.IndexOf('/');
		return slash < 0 ? jid : jid.Substring(0, slash);
	}

	static bool Same(string a, string b)
	{
		return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
	}

	static string Esc(string text)
	{
		return XmppConnection.Esc(text);
	}
}
