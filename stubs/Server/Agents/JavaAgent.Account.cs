// The Java agent's account jobs: deleting the user's own account; the device's push registration.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class StoreData
	{
		// The push registration of each user's device, by login: {regId, push:"true"|"false", os}.
		public Dictionary<string, JObject> pushRegistrations = new Dictionary<string, JObject>();
	}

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
				d.pushRegistrations.Remove(login);
				d.wordStats.Remove(login);
				d.targets.Remove(login);
				foreach (string key in d.settings.Keys.Where(k => k.StartsWith(login + "/")).ToList())
					d.settings.Remove(key);
			});
			Bus.Log("AUTH", "User " + login + " deleted the account");
			return Response("OK");
		}

		// {"regId","push","os"}: the device to push offline messages to, and whether to; {} (log-out): none.
		public string setVcard(Job job)
		{
			JObject q = job.Data;
			Store.Change(d =>
			{
				if (q["regId"] == null)
					d.pushRegistrations.Remove(job.Login);
				else
					d.pushRegistrations[job.Login] = q;
			});
			return Response("OK");
		}
	}
}
