// Stand-in of IP*Works!' Xmpp component: a small real XMPP client over plain TCP (port 5222, SASL PLAIN, bind, session, roster, presence, messages, raw IQ); events come from its reader thread.
using System;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace nsoftware.IPWorks
{
	public class Xmpp
	{
		const int Port = 5222;
		const string RosterNs = "jabber:iq:roster";

		public event EventHandler<XmppConnectedEventArgs> OnConnected;
		public event EventHandler<XmppConnectionStatusEventArgs> OnConnectionStatus;
		public event EventHandler<XmppDisconnectedEventArgs> OnDisconnected;
		public event EventHandler<XmppReadyToSendEventArgs> OnReadyToSend;
		public event EventHandler<XmppBuddyUpdateEventArgs> OnBuddyUpdate;
		public event EventHandler<XmppSubscriptionRequestEventArgs> OnSubscriptionRequest;
		public event EventHandler<XmppSyncEventArgs> OnSync;
		public event EventHandler<XmppMessageInEventArgs> OnMessageIn;
		public event EventHandler<XmppPresenceEventArgs> OnPresence;
		public event EventHandler<XmppPITrailEventArgs> OnPITrail;
		public event EventHandler<XmppIQEventArgs> OnIQ;

		public string IMServer { get; set; }
		public string Resource { get; set; }
		public string MessageText { get; set; }
		public XmppMessageTypes MessageType { get; set; }

		/// <summary>User part of the bound JID.</summary>
		public string User { get; private set; }
		/// <summary>Domain part of the bound JID.</summary>
		public string UserDomain { get; private set; }
		/// <summary>The roster, filled from the server's roster answer and pushes.</summary>
		public XMPPBuddyList Buddies { get; private set; }

		TcpClient client;
		Stream stream;
		StreamReader reader;
		Thread readerThread;
		readonly object sendLock = new object();
		ManualResetEvent loginDone;
		string loginError;
		volatile bool loggedIn;
		volatile bool closing;
		int depth;
		int nextId;
		string user;
		string password;

		public Xmpp()
		{
			Buddies = new XMPPBuddyList();
			MessageText = "";
			Resource = "";
		}

		/// <summary>Connects to IMServer, logs in as user@IMServer and returns once the session is up; throws when it can't.</summary>
		public void Connect(string user, string password)
		{
			Disconnect();
			this.user = user;
			this.password = password;
			loggedIn = false;
			closing = false;
			loginError = null;
			loginDone = new ManualResetEvent(false);
			Buddies.Clear();

			client = new TcpClient();
			client.Connect(IMServer, Port);
			stream = client.GetStream();
			reader = new StreamReader(stream, new UTF8Encoding(false));
			Raise(OnConnectionStatus, new XmppConnectionStatusEventArgs());

			TcpClient connection = client;
			readerThread = new Thread(() => ReadLoop(connection));
			readerThread.IsBackground = true;
			readerThread.Name = "Xmpp reader";
			OpenStream();
			readerThread.Start();

			if (!loginDone.WaitOne(30000))
			{
				loginError = "Timeout: the server did not complete the login.";
			}
			if (loginError != null)
			{
				string error = loginError;
				closing = true;
				client.Close();
				readerThread.Join(2000);
				client = null;
				throw new Exception(error);
			}
		}

		public void Disconnect()
		{
			if (client == null)
			{
				return;
			}
			closing = true;
			try
			{
				Send("</stream:stream>");
			}
			catch (Exception)
			{
			}
			client.Close();
			if (readerThread != null && readerThread != Thread.CurrentThread)
			{
				readerThread.Join(2000);
			}
			client = null;
		}

		/// <summary>Sends MessageText as a message of MessageType to the JID; returns the message id.</summary>
		public string SendMessage(string jabberId)
		{
			string id = NewId("msg");
			string type = MessageType == XmppMessageTypes.mtChat ? "chat" : "normal";
			Send("<message to='" + SecurityElement.Escape(jabberId) + "' type='" + type + "' id='" + id + "'><body>"
				+ SecurityElement.Escape(MessageText) + "</body></message>");
			return id;
		}

		/// <summary>Sends the raw XML as it is; an iq's answer comes back through OnIQ.</summary>
		public void SendCommand(string command)
		{
			Send(command);
		}

		void Send(string xml)
		{
			if (client == null || !client.Connected)
			{
				throw new InvalidOperationException("Not connected.");
			}
			byte[] bytes = Encoding.UTF8.GetBytes(xml);
			lock (sendLock)
			{
				stream.Write(bytes, 0, bytes.Length);
				stream.Flush();
			}
		}

		void OpenStream()
		{
			depth = 0;
			Send("<?xml version='1.0'?><stream:stream to='" + SecurityElement.Escape(IMServer)
				+ "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>");
		}

		string NewId(string prefix)
		{
			return prefix + "_" + Interlocked.Increment(ref nextId);
		}

		void ReadLoop(TcpClient connection)
		{
			int code = 0;
			string description = "Connection closed by the server.";
			try
			{
				string stanza;
				while ((stanza = NextStanza()) != null)
				{
					Handle(stanza);
				}
			}
			catch (Exception e)
			{
				code = e is SocketException ? ((SocketException)e).ErrorCode : -1;
				description = e.Message;
			}
			if (closing)
			{
				code = 0;
				description = "Disconnected.";
			}
			connection.Close();
			if (loggedIn)
			{
				loggedIn = false;
				XmppDisconnectedEventArgs e = new XmppDisconnectedEventArgs();
				e.StatusCode = code;
				e.Description = description;
				Raise(OnDisconnected, e);
			}
			else
			{
				if (loginError == null)
				{
					loginError = description;
				}
				loginDone.Set();
			}
		}

		/// <summary>Reads the next child element of the stream as text; null when the stream ends.</summary>
		string NextStanza()
		{
			StringBuilder stanza = new StringBuilder();
			while (true)
			{
				int c = reader.Read();
				if (c < 0)
				{
					return null;
				}
				if (c != '<')
				{
					if (depth >= 2)
					{
						stanza.Append((char)c);
					}
					continue;
				}
				string tag = ReadTag();
				if (tag.StartsWith("<?") || tag.StartsWith("<!"))
				{
					if (depth >= 2)
					{
						stanza.Append(tag);
					}
				}
				else if (tag.StartsWith("</"))
				{
					depth--;
					if (depth == 0)
					{
						return null;
					}
					stanza.Append(tag);
					if (depth == 1)
					{
						return stanza.ToString();
					}
				}
				else if (tag.EndsWith("/>"))
				{
					stanza.Append(tag);
					if (depth == 1)
					{
						return stanza.ToString();
					}
				}
				else
				{
					depth++;
					if (depth >= 2)
					{
						stanza.Append(tag);
					}
				}
			}
		}

		string ReadTag()
		{
			StringBuilder tag = new StringBuilder("<");
			char quote = '\0';
			while (true)
			{
				int c = reader.Read();
				if (c < 0)
				{
					throw new IOException("The stream ended inside a tag.");
				}
				tag.Append((char)c);
				if (quote != '\0')
				{
					if (c == quote)
					{
						quote = '\0';
					}
				}
				else if (c == '"' || c == '\'')
				{
					quote = (char)c;
				}
				else if (c == '>')
				{
					return tag.ToString();
				}
			}
		}

		static XmlElement Parse(string stanza)
		{
			NameTable names = new NameTable();
			XmlNamespaceManager ns = new XmlNamespaceManager(names);
			ns.AddNamespace("stream", "http://etherx.jabber.org/streams");
			XmlParserContext context = new XmlParserContext(names, ns, null, XmlSpace.None);
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			XmlDocument doc = new XmlDocument(names);
			doc.XmlResolver = null;
			using (XmlReader xr = XmlReader.Create(new StringReader(stanza), settings, context))
			{
				doc.Load(xr);
			}
			return doc.DocumentElement;
		}

		void Handle(string raw)
		{
			XmlElement x = Parse(raw);
			Raise(OnPITrail, new XmppPITrailEventArgs { Pi = raw });
			switch (x.LocalName)
			{
				case "features":
					HandleFeatures(x);
					break;
				case "success":
					OpenStream();
					break;
				case "failure":
					FailLogin("Authentication failed: " + (x.FirstChild != null ? x.FirstChild.LocalName : "unknown") + ".");
					break;
				case "error":
					FailLogin("Stream error: " + (x.FirstChild != null ? x.FirstChild.LocalName : "unknown") + ".");
					break;
				case "iq":
					HandleIq(x, raw);
					break;
				case "presence":
					HandlePresence(x);
					break;
				case "message":
					HandleMessage(x);
					break;
			}
		}

		void FailLogin(string error)
		{
			if (!loggedIn)
			{
				loginError = error;
				loginDone.Set();
			}
		}

		bool sessionNeeded;

		void HandleFeatures(XmlElement features)
		{
			if (Child(features, "mechanisms") != null)
			{
				string plain = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + user + "\0" + password));
				Send("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + plain + "</auth>");
			}
			else if (Child(features, "bind") != null)
			{
				sessionNeeded = Child(features, "session") != null;
				string resource = string.IsNullOrEmpty(Resource) ? "" : "<resource>" + SecurityElement.Escape(Resource) + "</resource>";
				Send("<iq type='set' id='bind_1'><bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'>" + resource + "</bind></iq>");
			}
		}

		void HandleIq(XmlElement iq, string raw)
		{
			string id = iq.GetAttribute("id");
			string type = iq.GetAttribute("type");
			XmlElement query = iq.FirstChild as XmlElement;
			if (id == "bind_1" || id == "session_1")
			{
				if (type != "result")
				{
					FailLogin("Resource binding failed.");
					return;
				}
				if (id == "bind_1")
				{
					XmlElement jid = query != null ? Child(query, "jid") : null;
					string bound = jid != null ? jid.InnerText : user + "@" + IMServer + "/" + Resource;
					User = UserPart(bound);
					UserDomain = DomainPart(bound);
					if (sessionNeeded)
					{
						Send("<iq type='set' id='session_1'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>");
						return;
					}
				}
				LoginComplete();
				return;
			}
			if (id == "roster_1" && type == "result")
			{
				Buddies.Clear();
				if (query != null)
				{
					foreach (XmlNode item in query.ChildNodes)
					{
						if (item is XmlElement)
						{
							UpdateBuddy((XmlElement)item);
						}
					}
				}
				Raise(OnSync, new XmppSyncEventArgs());
				return;
			}
			if (type == "set" && query != null && query.NamespaceURI == RosterNs)
			{
				foreach (XmlNode item in query.ChildNodes)
				{
					if (item is XmlElement)
					{
						UpdateBuddy((XmlElement)item);
					}
				}
				Send("<iq type='result' id='" + SecurityElement.Escape(id) + "'/>");
				Raise(OnSync, new XmppSyncEventArgs());
				return;
			}
			Raise(OnIQ, new XmppIQEventArgs { Iq = raw });
			if (type == "get" || type == "set")
			{
				Send("<iq type='error' id='" + SecurityElement.Escape(id) + "' to='" + SecurityElement.Escape(iq.GetAttribute("from"))
					+ "'><error type='cancel'><service-unavailable xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error></iq>");
			}
		}

		void LoginComplete()
		{
			loggedIn = true;
			loginDone.Set();
			Raise(OnPITrail, new XmppPITrailEventArgs { Pi = "Login complete." });
			Raise(OnConnected, new XmppConnectedEventArgs());
			Send("<iq type='get' id='roster_1'><query xmlns='jabber:iq:roster'/></iq>");
			Send("<presence/>");
			Raise(OnReadyToSend, new XmppReadyToSendEventArgs());
		}

		void UpdateBuddy(XmlElement item)
		{
			string jid = item.GetAttribute("jid");
			int index = Buddies.FindIndex(b => b.Id == jid);
			if (item.GetAttribute("subscription") == "remove")
			{
				if (index >= 0)
				{
					Buddies.RemoveAt(index);
				}
				return;
			}
			if (index < 0)
			{
				Buddies.Add(new XMPPBuddy());
				index = Buddies.Count - 1;
			}
			Buddies[index].Id = jid;
			Buddies[index].RealName = item.GetAttribute("name");
			Buddies[index].Subscription = item.GetAttribute("subscription");
			Raise(OnBuddyUpdate, new XmppBuddyUpdateEventArgs { BuddyIdx = index });
		}

		void HandlePresence(XmlElement presence)
		{
			string from = presence.GetAttribute("from");
			string type = presence.GetAttribute("type");
			if (type == "subscribe")
			{
				XmppSubscriptionRequestEventArgs request = new XmppSubscriptionRequestEventArgs();
				request.From = UserPart(from);
				request.Domain = DomainPart(from);
				Raise(OnSubscriptionRequest, request);
				Send("<presence to='" + SecurityElement.Escape(Bare(from)) + "' type='" + (request.Accept ? "subscribed" : "unsubscribed") + "'/>");
				return;
			}
			if (type != "" && type != "unavailable")
			{
				return;
			}
			XmppPresenceEventArgs e = new XmppPresenceEventArgs();
			e.User = UserPart(from);
			XmlElement status = Child(presence, "status");
			e.Status = status != null ? status.InnerText : "";
			if (type == "unavailable")
			{
				e.Availability = 0;
			}
			else
			{
				XmlElement show = Child(presence, "show");
				switch (show != null ? show.InnerText : "")
				{
					case "away": e.Availability = 2; break;
					case "xa": e.Availability = 3; break;
					case "dnd": e.Availability = 4; break;
					case "chat": e.Availability = 5; break;
					default: e.Availability = 1; break;
				}
			}
			Raise(OnPresence, e);
		}

		void HandleMessage(XmlElement message)
		{
			XmppMessageInEventArgs e = new XmppMessageInEventArgs();
			e.From = UserPart(message.GetAttribute("from"));
			e.MessageText = "";
			StringBuilder other = new StringBuilder();
			foreach (XmlNode child in message.ChildNodes)
			{
				if (!(child is XmlElement))
				{
					continue;
				}
				switch (child.LocalName)
				{
					case "body":
						e.MessageText = child.InnerText;
						break;
					case "subject":
					case "thread":
					case "html":
						break;
					default:
						other.Append(child.OuterXml);
						break;
				}
			}
			e.Other = other.Length > 0 ? other.ToString() : null;
			Raise(OnMessageIn, e);
		}

		static XmlElement Child(XmlElement parent, string localName)
		{
			foreach (XmlNode child in parent.ChildNodes)
			{
				if (child is XmlElement && child.LocalName == localName)
				{
					return (XmlElement)child;
				}
			}
			return null;
		}

		static string Bare(string jid)
		{
			int slash = jid.IndexOf('/');
			return slash < 0 ? jid : jid.Substring(0, slash);
		}

		static string UserPart(string jid)
		{
			int at = Bare(jid).IndexOf('@');
			return at < 0 ? "" : jid.Substring(0, at);
		}

		static string DomainPart(string jid)
		{
			string bare = Bare(jid);
			return bare.Substring(bare.IndexOf('@') + 1);
		}

		void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
		{
			if (handler == null)
			{
				return;
			}
			try
			{
				handler(this, e);
			}
			catch (Exception ex)
			{
				UnityEngine.Debug.LogError("Xmpp event handler failed: " + ex);
			}
		}
	}
}
