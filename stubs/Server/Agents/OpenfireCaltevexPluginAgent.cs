// Stand-in of the chat server's Caltevex plug-in agent: the user's message history with a partner, from the XMPP server's archive.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class OpenfireCaltevexPluginAgent : Agent
	{
		// The XMPP server's archive file (XmppStore's xmpp_archive.json), set where the server is wired.
		public static string ArchiveFile;

		// {"username":"<partner>"} -> {"response":[{"from":"<full JID>","body":"<body as sent>","date":"yyyy-MM-ddTHH:mm:ssZ"}]}, oldest first.
		public string getUserMessageHistory(Job job)
		{
			string partner = (string)job.Data["username"] ?? "";
			JArray list = new JArray();
			foreach (XmppStore.ArchivedMessage m in ReadArchive().Where(m => Between(m, job.Login, partner)).OrderBy(m => m.Time))
			{
				list.Add(new JObject
				{
					["from"] = m.From + "@" + NodeJSAgent.Domain,
					["body"] = m.Body,
					["date"] = m.Time.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)
				});
			}
			return Response(list);
		}

		static bool Between(XmppStore.ArchivedMessage m, string login, string partner)
		{
			return (Same(m.From, login) && Same(m.To, partner)) || (Same(m.From, partner) && Same(m.To, login));
		}

		static bool Same(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		// The archive as last saved; the XMPP server replaces the file on each message, so a missing file is read again a moment later.
		static List<XmppStore.ArchivedMessage> ReadArchive()
		{
			for (int i = 0; ; i++)
			{
				try
				{
					return JsonConvert.DeserializeObject<List<XmppStore.ArchivedMessage>>(File.ReadAllText(ArchiveFile)) ?? new List<XmppStore.ArchivedMessage>();
				}
				catch (IOException)
				{
					if (i == 20)
					{
						return new List<XmppStore.ArchivedMessage>();
					}
					Thread.Sleep(10);
				}
			}
		}
	}
}
