// The NodeJS agent's profile job: the cabinet's edited profile saved into the user's record.
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class NodeJSAgent : Agent
	{
		// {"username","birthday":"Y-M-D 12:00:01","country","city","sex":0|1,"fullName"}: the sender's new profile.
		public string setSimpleUserInfo(Job job)
		{
			JObject q = job.Data;
			DateTime birthday;
			if (!DateTime.TryParse((string)q["birthday"], CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday))
				throw new JobError("Неверная дата рождения");
			Store.Change(d =>
			{
				UserRecord user = Store.FindUser(d, job.Login);
				user.name = (string)q["fullName"] ?? "";
				user.birthday = birthday.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				user.country = (string)q["country"] ?? "";
				user.city = (string)q["city"] ?? "";
				user.sex = (int?)q["sex"] ?? 0;
			});
			return Response("OK");
		}
	}
}
