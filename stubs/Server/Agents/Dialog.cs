// Stand-in of the Dialog agent, the assistant ("system") the user talks to.
using System;
using System.Text;

namespace ServerStub
{
	public partial class Dialog : Agent
	{
		// {"loginDate": "...", "os": "..."}: remembers the client's login; a device the user was logged in on before is told "relogin".
		public string clientLogin(Job job)
		{
			string date = (string)job.Data["loginDate"] ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			string os = (string)job.Data["os"] ?? "";
			Store.Change(d =>
			{
				UserRecord user = Store.FindUser(d, job.Login);
				user.lastLogin = date;
				user.os = os;
			});
			Xmpp.SendFromSystemToOlder(job.Login, Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"command\":\"relogin\"}")));
			return Response("OK");
		}

		// A chat message a user sent to system over XMPP, answered by the assistant (Dialog.Answers.cs).
		public void MessageFromUser(string from, string to, string body)
		{
			Console.WriteLine("dialog: " + from + " to " + to + ": " + body);
			Answer(from, body);
		}
	}
}
