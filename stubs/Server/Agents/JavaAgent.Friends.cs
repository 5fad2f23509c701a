// The Java agent's friend jobs: requests and removal (with roster pushes to both users), the candidate check, users' positions and the users list.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class JavaAgent : Agent
	{
		// The XMPP server, set where Program wires it: friendship changes are pushed to both users' rosters.
		public static XmppServer Xmpp;

		// {"friendLogin":"b","groupId":11}: the user asks b to be friends (user: Request_Out, b: Request_In, both in the group).
		// Accepting a request is LicenseAgent.addFriend, so a request to someone who already asked the user is refused. b's client gets a
		// presence subscription request (the app accepts it; the answer changes no friendship).
		public string sendFriendRequest(Job job)
		{
			string friend = ((string)job.Data["friendLogin"] ?? "").ToLowerInvariant();
			int group = (int?)job.Data["groupId"] ?? 0;
			Store.Change(d =>
			{
				UserRecord user = Store.FindUser(d, friend);
				if (user == null || !user.active || friend == job.Login || friend == Store.SystemLogin)
					throw new JobError("Нет пользователя " + friend);
				FriendRecord mine = Record(d, job.Login, friend);
				if (mine.status == "Friend" || mine.status == "Confirm")
					throw new JobError(friend + " уже в друзьях");
				if (mine.status == "Request_In")
					throw new JobError(friend + " уже прислал заявку");
				FriendRecord theirs = Record(d, friend, job.Login);
				Set(mine, "Request_Out", group);
				Set(theirs, "Request_In", group);
			});
			PushRosters(job.Login, friend);
			if (Xmpp != null)
				Xmpp.SendSubscribe(job.Login, friend);
			return Response("OK");
		}

		// {"friendLogin":"b"}: ends a friendship or a request either way; the user's record of b becomes None, b's record of the user
		// Remove when they were friends, else None (the records stay, so both friend lists learn the change).
		public string removeFriend(Job job)
		{
			string friend = ((string)job.Data["friendLogin"] ?? "").ToLowerInvariant();
			Store.Change(d =>
			{
				FriendRecord mine = d.friends.FirstOrDefault(f => f.owner == job.Login && f.friend == friend);
				if (mine == null || mine.status == "None" || mine.status == "Remove")
					throw new JobError(friend + " нет в друзьях");
				bool friends = mine.status == "Friend" || mine.status == "Confirm";
				FriendRecord theirs = Record(d, friend, job.Login);
				Set(mine, "None", mine.groupId);
				Set(theirs, friends ? "Remove" : "None", theirs.groupId);
			});
			PushRosters(job.Login, friend);
			return Response("OK");
		}

		// {"user":"b"} -> {"response":1} when b is an active user other than the asker, else {"response":0}.
		public string isValidFriendCandidate(Job job)
		{
			string login = ((string)job.Data["user"] ?? "").ToLowerInvariant();
			bool valid = Store.Read(d =>
			{
				UserRecord user = Store.FindUser(d, login);
				return user != null && user.active && login != job.Login && login != Store.SystemLogin;
			});
			return Response(valid ? 1 : 0);
		}

		// {} -> {"latitude":f,"longitude":f}: the coordinates of the user's town (city, else home town) in the town list.
		public string getUserGeoPosition(Job job)
		{
			Town town = Places.Find(NodeJSAgent.UserCity(Store.FindUser(job.Login)));
			if (town == null)
				throw new JobError("Местоположение пользователя неизвестно");
			return new JObject { ["latitude"] = town.lat, ["longitude"] = town.lng }.ToString(Newtonsoft.Json.Formatting.None);
		}

		// {"user":"b"} (also "login", "friendLogin" or "username") -> the distance in km between the users' towns, as a bare number.
		public string getDistanceBetweenUsers(Job job)
		{
			JObject data = job.Data;
			string other = (string)data["user"] ?? (string)data["login"] ?? (string)data["friendLogin"] ?? (string)data["username"] ?? "";
			Town a = Places.Find(NodeJSAgent.UserCity(Store.FindUser(job.Login)));
			UserRecord user = Store.FindUser(other);
			Town b = user == null ? null : Places.Find(NodeJSAgent.UserCity(user));
			if (a == null || b == null)
				throw new JobError("Местоположение пользователя неизвестно");
			return Math.Round(Places.DistanceKm(a.lat, a.lng, b.lat, b.lng), 1).ToString(CultureInfo.InvariantCulture);
		}

		// {} -> {"usersInfo":[user info of every user, with openSessions]}
		public string getUsersInfo(Job job)
		{
			JArray list = Store.Read(d => new JArray(d.users.Values.Select(u => NodeJSAgent.UserInfo(d, u, Bus))));
			return new JObject { ["usersInfo"] = list }.ToString(Newtonsoft.Json.Formatting.None);
		}

		// The owner's record of friend, added with status None if there is none.
		static FriendRecord Record(StoreData d, string owner, string friend)
		{
			FriendRecord r = d.friends.FirstOrDefault(f => f.owner == owner && f.friend == friend);
			if (r == null)
			{
				r = new FriendRecord { owner = owner, friend = friend, status = "None" };
				d.friends.Add(r);
			}
			return r;
		}

		static void Set(FriendRecord r, string status, int group)
		{
			r.status = status;
			r.groupId = group;
			r.updateDate = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
		}

		static void PushRosters(string a, string b)
		{
			if (Xmpp == null)
				return;
			Xmpp.PushRoster(a);
			Xmpp.PushRoster(b);
		}
	}
}
