// Stand-in of the app's backend: starts the agent bus (TLS), the XMPP server and the HTTP endpoints; --add-user writes a user into the store and exits.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace ServerStub
{
	public static class ServerProgram
	{
		public static int Main(string[] args)
		{
			Options options = Options.Parse(args);
			Store store = new Store(options.DataDir);
			if (options.AddUser != null)
				return AddUser(store, options);
			X509Certificate2 certificate = new X509Certificate2(options.Certificate, options.CertificatePassword);

			BusServer bus = new BusServer(options.BusPort, store, certificate);
			bus.Start();

			HttpServer http = new HttpServer(options.HttpPort);
			new StartPages(http, store, options);
			new LocationApis(http, store, bus);
			new Places(http);
			http.Start();

			XmppServer xmpp = new XmppServer(options.XmppPort, options.DataDir, store);
			JavaAgent.Xmpp = xmpp;
			xmpp.MessageToSystem += ((Dialog)bus.FindAgent("Dialog")).MessageFromUser;
			ChatWiring.Join(bus, http, xmpp, options);
			xmpp.Start();

			Console.WriteLine("server ready");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		// An active user, for tests and the README.
		static int AddUser(Store store, Options options)
		{
			string login = options.AddUser[0].ToLowerInvariant();
			store.Change(d => d.users[login] = new UserRecord { login = login, password = options.AddUser[1], name = login, roles = options.AddUser[2], birthday = options.AddUser[3], registered = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
			Console.WriteLine("user " + login + " (" + options.AddUser[2] + ") added to " + options.DataDir);
			return 0;
		}
	}
}
