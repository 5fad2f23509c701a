// One client connection of the XMPP server stand-in: reads the XML stream on its own thread, does SASL PLAIN and resource binding, and hands stanzas to XmppServer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

public class XmppConnection
{
	const string SaslNs = "urn:ietf:params:xml:ns:xmpp-sasl";
	const string BindNs = "urn:ietf:params:xml:ns:xmpp-bind";

	readonly XmppServer server;
	readonly TcpClient client;
	readonly NetworkStream stream;
	readonly StreamReader reader;
	readonly object writeLock = new object();
	bool closed;
	bool authenticated;

	public string Login;
	public string Domain = "localhost";
	public string Resource;
	public bool Bound;
	// Set by XmppServer (under its lock): available presence sent, its last presence, the roster last sent.
	public bool Available;
	public string Presence;
	public Dictionary<string, string[]> Roster;

	public string BareJid { get { return Login + "@" + Domain; } }
	public string FullJid { get { return BareJid + "/" + Resource; } }

	public XmppConnection(XmppServer server, TcpClient client)
	{
		this.server = server;
		this.client = client;
		stream = client.GetStream();
		reader = new StreamReader(stream, new UTF8Encoding(false));
	}

	public void Start()
	{
		Thread thread = new Thread(Run);
		thread.IsBackground = true;
		thread.Start();
	}

	void Run()
	{
		try
		{
			string item;
			while ((item = Next()) != null)
			{
				if (item.StartsWith("</"))
				{
					Send("</stream:stream>");
					break;
				}
				if (item.StartsWith("<stream:stream") || item.StartsWith("<stream "))
				{
					OpenStream(item);
					continue;
				}
				Handle(Parse(item));
			}
		}
		catch (Exception e)
		{
			if (!closed)
			{
				Console.WriteLine("XMPP connection " + BareJid + ": " + e.Message);
			}
		}
		Close();
		server.Disconnected(this);
	}

	// Reads the next top-level piece of the stream: a stream header, the stream's end tag or one
	// whole stanza. Text between stanzas (whitespace keep-alives) and XML declarations are skipped.
	string Next()
	{
		StringBuilder stanza = new StringBuilder();
		int depth = 0;
		while (true)
		{
			int ch = reader.Read();
			if (ch < 0)
			{
				return null;
			}
			if (ch != '<')
			{
				if (depth > 0)
				{
					stanza.Append((char)ch);
				}
				continue;
			}
			string tag = ReadTag();
			if (tag == null)
			{
				return null;
			}
			if (tag.StartsWith("<?") || tag.StartsWith("<!"))
			{
				continue;
			}
			if (depth == 0 && (tag.StartsWith("<stream:stream") || tag.StartsWith("</stream:stream")))
			{
				return tag;
			}
			stanza.Append(tag);
			if (tag.StartsWith("</"))
			{
				depth--;
			}
			else if (!tag.EndsWith("/>"))
			{
				depth++;
			}
			if (depth <= 0)
			{
				return stanza.ToString();
			}
		}
	}

	// Reads a tag after its '<' up to the closing '>' outside quoted attribute values.
	string ReadTag()
	{
		StringBuilder tag = new StringBuilder("<");
		char quote = '\0';
		while (true)
		{
			int ch = reader.Read();
			if (ch < 0)
			{
				return null;
			}
			tag.Append((char)ch);
			if (quote != '\0')
			{
				if (ch == quote)
				{
					quote = '\0';
				}
			}
			else if (ch == '"' || ch == '\'')
			{
				quote = (char)ch;
			}
			else if (ch == '>')
			{
				return tag.ToString();
			}
		}
	}

	static XmlElement Parse(string stanza)
	{
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml("<w xmlns:stream='http://etherx.jabber.org/streams'>" + stanza + "</w>");
		return FirstElement(doc.DocumentElement);
	}

	public static XmlElement FirstElement(XmlNode parent)
	{
		foreach (XmlNode node in parent.ChildNodes)
		{
			if (node is XmlElement)
			{
				return (XmlElement)node;
			}
		}
		return null;
	}

	void OpenStream(string header)
	{
		Match to = Regex.Match(header, "\\sto\\s*=\\s*['\"]([^'\"]*)['\"]");
		if (to.Success && to.Groups[1].Value != "")
		{
			Domain = to.Groups[1].Value;
		}
		Send("<?xml version='1.0'?><stream:stream xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' id='"
			+ Guid.NewGuid().ToString("N") + "' from='" + Esc(Domain) + "' version='1.0' xml:lang='en'>");
		if (!authenticated)
		{
			Send("<stream:features><mechanisms xmlns='" + SaslNs + "'><mechanism>PLAIN</mechanism></mechanisms></stream:features>");
		}
		else
		{
			Send("<stream:features><bind xmlns='" + BindNs + "'/><session xmlns='urn:ietf:params:xml:ns:xmpp-session'><optional/></session></stream:features>");
		}
	}

	void Handle(XmlElement stanza)
	{
		if (!authenticated)
		{
			if (stanza.LocalName == "auth" && stanza.NamespaceURI == SaslNs)
			{
				Authenticate(stanza);
			}
			else
			{
				StreamError("not-authorized");
			}
			return;
		}
		if (!Bound)
		{
			XmlElement query = FirstElement(stanza);
			if (stanza.LocalName == "iq" && query != null && query.LocalName == "bind" && query.NamespaceURI == BindNs)
			{
				XmlElement resource = query["resource", BindNs];
				Resource = resource != null && resource.InnerText.Trim() != "" ? resource.InnerText.Trim() : Guid.NewGuid().ToString("N").Substring(0, 8);
				server.Bind(this);
				Send("<iq type='result' id='" + Esc(stanza.GetAttribute("id")) + "'><bind xmlns='" + BindNs + "'><jid>" + Esc(FullJid) + "</jid></bind></iq>");
			}
			else
			{
				StreamError("not-authorized");
			}
			return;
		}
		server.Handle(this, stanza);
	}

	void Authenticate(XmlElement auth)
	{
		if (auth.GetAttribute("mechanism") != "PLAIN")
		{
			Send("<failure xmlns='" + SaslNs + "'><invalid-mechanism/></failure>");
			return;
		}
		string[] parts = new string[0];
		try
		{
			parts = Encoding.UTF8.GetString(Convert.FromBase64String(auth.InnerText.Trim())).Split('\0');
		}
		catch (FormatException)
		{
		}
		if (parts.Length != 3 || parts[1] == "" || !server.CheckPassword(parts[1], parts[2]))
		{
			Send("<failure xmlns='" + SaslNs + "'><not-authorized/></failure>");
			return;
		}
		Login = parts[1];
		authenticated = true;
		Send("<success xmlns='" + SaslNs + "'/>");
	}

	void StreamError(string condition)
	{
		Send("<stream:error><" + condition + " xmlns='urn:ietf:params:xml:ns:xmpp-streams'/></stream:error></stream:stream>");
		Close();
	}

	// Ends the connection with a conflict error, when the same login binds the same resource again.
	public void Replace()
	{
		StreamError("conflict");
	}

	public void Send(string xml)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(xml);
		lock (writeLock)
		{
			if (closed)
			{
				return;
			}
			try
			{
				stream.Write(bytes, 0, bytes.Length);
				stream.Flush();
			}
			catch (Exception)
			{
				closed = true;
				client.Close();
			}
		}
	}

	void Close()
	{
		lock (writeLock)
		{
			closed = true;
			client.Close();
		}
	}

	public static string Esc(string text)
	{
		return SecurityElement.Escape(text ?? "");
	}
}
