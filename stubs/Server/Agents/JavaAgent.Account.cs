// The Java agent's account job: deleting the user's own account.
using System.Linq;

namespace ServerStub
{
	public partial class JavaAgent : Agent
	{
		// {}: removes the sender's account and what the store keeps of it; the login then fails with "Not found user".
		public string deleteMe(Job job)
		{
			string login = job.Login;
			Store.Change(d =>
			{
				d.users.Remove(login);
				d.friends.RemoveAll(f => f.owner == login || f.friend == login);
				d.avatars.Remove(login);
				d.wordStats.Remove(login);
				d.targets.Remove(login);
				foreach (string key in d.settings.Keys.Where(k => k.StartsWith(login + "/")).ToList())
					d.settings.Remove(key);
			});
			Bus.Log("AUTH", "User " + login + " deleted the account");
			return Response("OK");
		}
	}
}
