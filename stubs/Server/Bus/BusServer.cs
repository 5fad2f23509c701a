// The agent bus of the backend stand-in: a TLS listener on the bus port; each client gets a BusSession.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public class BusServer
	{
		public readonly Store Store;
		public readonly X509Certificate2 Certificate;
		public List<Agent> Agents;
		readonly int port;
		readonly List<BusSession> sessions = new List<BusSession>();

		public BusServer(int port, Store store, X509Certificate2 certificate)
		{
			this.port = port;
			Store = store;
			Certificate = certificate;
			Agents = Agent.CreateAll(store, this);
		}

		public void Start()
		{
			Listen(IPAddress.Loopback, true);
			Listen(IPAddress.IPv6Loopback, false);
		}

		void Listen(IPAddress address, bool required)
		{
			TcpListener listener = new TcpListener(address, port);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				if (required)
					throw;
				return;
			}
			Thread t = new Thread(() =>
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					BusSession session = new BusSession(this, client);
					new Thread(session.Run) { IsBackground = true }.Start();
				}
			});
			t.IsBackground = true;
			t.Start();
		}

		public Agent FindAgent(string name)
		{
			return Agents.FirstOrDefault(a => a.Name == name);
		}

		public void Add(BusSession s)
		{
			lock (sessions)
				sessions.Add(s);
		}

		public void Remove(BusSession s)
		{
			lock (sessions)
				sessions.Remove(s);
		}

		// The logged-in sessions of a user (all of them when login is null).
		public List<BusSession> Sessions(string login)
		{
			lock (sessions)
				return sessions.Where(s => s.Login != null && (login == null || s.Login == login)).ToList();
		}

		// A log subscription line (pid AUTH or BUS) to every session of a ROOT or DEVELOPER user.
		public void Log(string pid, string text)
		{
			Console.WriteLine(pid + ": " + text);
			JObject line = new JObject { ["jsonType"] = "subscription", ["jsonBody"] = new JObject { ["pid"] = pid, ["log"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text } };
			foreach (BusSession s in Sessions(null))
			{
				if (s.Roles.Contains("ROOT") || s.Roles.Contains("DEVELOPER"))
					s.Send(line);
			}
		}

		public JObject AgentsInfo()
		{
			JArray infos = new JArray();
			foreach (Agent a in Agents)
				infos.Add(new JObject { ["agentPid"] = a.Name + "-1", ["agentName"] = a.Name, ["agentStatus"] = "WAITING", ["amountFree"] = 1, ["amountWork"] = 0, ["jobsCount"] = a.JobsCount });
			return new JObject { ["jsonType"] = "subscription", ["jsonBody"] = new JObject { ["pid"] = "agentsInfo", ["agentsInfo"] = infos } };
		}
	}
}
