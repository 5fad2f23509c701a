// One client of the agent bus: the login exchange (code, login, md5(code + md5(password))), then job requests answered with job replies.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public class BusSession
	{
		static int lastUid;

		readonly BusServer bus;
		readonly TcpClient client;
		SslStream stream;
		readonly object writeLock = new object();

		public string Login;
		public string Roles = "";
		public string Uid;

		public BusSession(BusServer bus, TcpClient client)
		{
			this.bus = bus;
			this.client = client;
		}

		public void Run()
		{
			try
			{
				stream = new SslStream(client.GetStream(), false);
				stream.AuthenticateAsServer(bus.Certificate, false, SslProtocols.Tls12, false);
				StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
				bus.Add(this);

				string code = RandomCode();
				SendLine(code);
				string login = reader.ReadLine();
				string hash = reader.ReadLine();
				if (login == null || hash == null)
					return;
				if (Authorize(code, login.Trim(), hash.Trim()))
				{
					Uid = "client-" + Interlocked.Increment(ref lastUid) + "-" + RandomCode().Substring(0, 8);
					SendMessage("SET_UID", Uid);
				}

				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (line.Trim().Length > 0)
						Receive(line);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("bus: connection ended: " + e.Message);
			}
			finally
			{
				bus.Remove(this);
				client.Close();
				if (Login != null)
					bus.Log("AUTH", "User " + Login + " disconnected");
			}
		}

		bool Authorize(string code, string login, string hash)
		{
			UserRecord user = bus.Store.FindUser(login);
			if (user == null)
			{
				SendMessage("ERROR", "Not found user " + login);
				bus.Log("AUTH", "Not found user " + login);
				return false;
			}
			if (!Store.PasswordMatches(user, p => p != null && HashMatches(code, p, hash)))
			{
				SendMessage("ERROR", "Incorrect user or password");
				bus.Log("AUTH", "Incorrect password of user " + user.login);
				return false;
			}
			if (!user.active)
			{
				SendMessage("ERROR", "User " + user.login + " is not active");
				bus.Log("AUTH", "User " + user.login + " is not active");
				return false;
			}
			Login = user.login;
			Roles = user.roles ?? "";
			return true;
		}

		// md5 hex of (code + md5 hex of the password); either letter case of the hex digests is accepted.
		static bool HashMatches(string code, string password, string hash)
		{
			string inner = Md5(password);
			return string.Equals(Md5(code + inner), hash, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(Md5(code + inner.ToUpperInvariant()), hash, StringComparison.OrdinalIgnoreCase);
		}

		static string Md5(string s)
		{
			using (MD5 md5 = MD5.Create())
			{
				StringBuilder sb = new StringBuilder();
				foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(s)))
					sb.Append(b.ToString("x2"));
				return sb.ToString();
			}
		}

		static string RandomCode()
		{
			byte[] bytes = new byte[16];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				rng.GetBytes(bytes);
			return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
		}

		void Receive(string line)
		{
			JObject o;
			try
			{
				o = JObject.Parse(line);
			}
			catch (JsonException)
			{
				Console.WriteLine("bus: not JSON: " + line);
				return;
			}
			string type = (string)o["jsonType"];
			JObject body = o["jsonBody"] as JObject;
			if (type == "message" && body != null && (string)body["type"] == "GOT_UID" && Login != null)
			{
				SendMessage("COMMAND", "SET_ROLE=" + Roles);
				foreach (Agent a in bus.Agents)
					Send(new JObject { ["jsonType"] = "manifest", ["jsonBody"] = a.Manifest() });
				Send(bus.AgentsInfo());
				bus.Log("AUTH", "User " + Login + " logged in");
			}
			else if (type == "job" && body != null)
			{
				if (Login == null)
					return;
				ThreadPool.QueueUserWorkItem(_ => Answer(body));
			}
		}

		// Runs the job on its agent and sends the job reply: the request with status, result and errorString.
		void Answer(JObject body)
		{
			JObject method = body["method"] as JObject;
			if (method == null)
				body["method"] = method = new JObject();
			if (!(method["args"] is JArray))
				method["args"] = new JArray();
			string agentName = (string)method["agentName"];
			string methodName = (string)method["name"];
			method["fullName"] = agentName + "." + methodName;
			JArray args = (JArray)method["args"];
			Job job = new Job { Login = Login, Body = body, Session = this, Input = args.Count > 0 ? (string)args[0]["value"] ?? "" : "" };

			try
			{
				Agent agent = bus.FindAgent(agentName);
				if (agent == null)
					throw new JobError("Unknown agent " + agentName);
				Interlocked.Increment(ref agent.JobsCount);
				body["result"] = agent.Run(methodName, job);
				body["status"] = "DONE";
				body["errorString"] = "";
			}
			catch (Exception e)
			{
				string error = e is JobError ? e.Message : "Internal error: " + e.Message;
				if (!(e is JobError))
					Console.WriteLine("bus: " + agentName + "." + methodName + ": " + e);
				body["result"] = new JObject { ["error"] = error }.ToString(Formatting.None);
				body["status"] = "ERROR";
				body["errorString"] = error;
			}
			bus.Log("BUS", Login + " " + agentName + "." + methodName + " " + body["status"]);
			Send(new JObject { ["jsonType"] = "job", ["jsonBody"] = body });
		}

		void SendMessage(string type, string value)
		{
			Send(new JObject { ["jsonType"] = "message", ["jsonBody"] = new JObject { ["type"] = type, ["value"] = value } });
		}

		// A line to this client; a client that has gone away is left to its reading thread to close.
		public void Send(JObject o)
		{
			try
			{
				SendLine(o.ToString(Formatting.None));
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			// Under Mono, SslStream.Write reports a closed stream as an AggregateException.
			catch (AggregateException)
			{
			}
		}

		void SendLine(string line)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
			lock (writeLock)
			{
				stream.Write(bytes, 0, bytes.Length);
				stream.Flush();
			}
		}
	}
}
