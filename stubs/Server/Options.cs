// Settings of the backend stand-in: ports, data folder and the version.html answer, from the command line or the environment.
using System;

namespace ServerStub
{
	public class Options
	{
		public string DataDir = Env("SERVER_DATA", "ServerData");
		public int BusPort = 5000;
		public int XmppPort = 5222;
		public int HttpPort = 8080;
		public string Certificate = Env("SERVER_CERT", AppDomain.CurrentDomain.BaseDirectory + "certs/server.pfx");
		public string CertificatePassword = "stub";
		public string ClientVersion = Env("CLIENT_VERSION", "1.0");
		public string StartMessage = Env("START_MESSAGE", "");
		// --add-user LOGIN PASSWORD [ROLES [BIRTHDAY]]: login, password, roles and birthday (yyyy-MM-dd, or null) of a user to add, or null.
		public string[] AddUser;

		public static Options Parse(string[] args)
		{
			Options o = new Options();
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				string v = args[i + 1];
				if (args[i] == "--add-user")
				{
					bool roles = i + 3 < args.Length && !args[i + 3].StartsWith("--");
					bool birthday = roles && i + 4 < args.Length && !args[i + 4].StartsWith("--");
					o.AddUser = new[] { v, args[i + 2], roles ? args[i + 3] : "USER", birthday ? args[i + 4] : null };
					i += birthday ? 3 : roles ? 2 : 1;
					continue;
				}
				switch (args[i])
				{
					case "--data": o.DataDir = v; break;
					case "--bus-port": o.BusPort = int.Parse(v); break;
					case "--xmpp-port": o.XmppPort = int.Parse(v); break;
					case "--http-port": o.HttpPort = int.Parse(v); break;
					case "--client-version": o.ClientVersion = v; break;
					case "--message": o.StartMessage = v; break;
					default: throw new ArgumentException("unknown option " + args[i]);
				}
			}
			return o;
		}

		static string Env(string name, string def)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return v == null ? def : v;
		}
	}
}
