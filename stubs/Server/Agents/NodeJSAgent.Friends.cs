// The NodeJS agent's friend jobs: a user's card and the friend search, from the store's users.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class NodeJSAgent : Agent
	{
		// {"login":"a"} -> {"response":{username, fullName, creationDate, birthday, cntRoots, country, city, sex, openSessions}}
		public string getSimpleUserInfo(Job job)
		{
			string login = (string)job.Data["login"] ?? "";
			return Response(Store.Read(d =>
			{
				UserRecord user = Store.FindUser(d, login);
				if (user == null)
					throw new JobError("Нет пользователя " + login);
				return UserInfo(d, user, Bus);
			}));
		}

		// {["group":N, "onlyFree":0,] "online", ["sex",] "sexualPreferences", "searchByDistance"[, "latitude", "longitude"][, "minAge"][, "maxAge"]}
		// -> {"response":{"directFriends":[user info with distance in km], "mirrorFriends":[]}}: the other active users who are not yet
		// friends and match sex, age, being online and (searching by distance) living within SearchRadiusKm, nearest first.
		public string searchForFriends(Job job)
		{
			JObject q = job.Data;
			bool online = (bool?)q["online"] ?? false;
			int? sex = (int?)q["sex"];
			int? minAge = (int?)q["minAge"];
			int? maxAge = (int?)q["maxAge"];
			bool byDistance = (bool?)q["searchByDistance"] ?? false;
			double lat = (double?)q["latitude"] ?? 0;
			double lng = (double?)q["longitude"] ?? 0;
			JArray direct = Store.Read(d =>
			{
				List<JObject> found = new List<JObject>();
				foreach (UserRecord user in d.users.Values)
				{
					if (user.login == job.Login || user.login == Store.SystemLogin || !user.active)
						continue;
					if (d.friends.Any(f => f.owner == job.Login && f.friend == user.login && (f.status == "Friend" || f.status == "Confirm")))
						continue;
					JObject info = UserInfo(d, user, Bus);
					if (online && (int)info["openSessions"] == 0)
						continue;
					if (sex != null && user.sex != sex)
						continue;
					int? age = Age(user.birthday);
					if ((minAge != null || maxAge != null) && age == null)
						continue;
					if ((minAge != null && age < minAge) || (maxAge != null && age > maxAge))
						continue;
					if (byDistance)
					{
						Town town = Places.Find(UserCity(user));
						if (town == null)
							continue;
						double km = Math.Round(Places.DistanceKm(lat, lng, town.lat, town.lng), 1);
						if (km > SearchRadiusKm)
							continue;
						info["distance"] = km;
					}
					found.Add(info);
				}
				return new JArray(found.OrderBy(i => (double)i["distance"]));
			});
			return Response(new JObject { ["directFriends"] = direct, ["mirrorFriends"] = new JArray() });
		}

		// How far a search by distance reaches, in kilometres.
		public const double SearchRadiusKm = 100;

		// The user's card as the app's DC_UserData reads it; birthday as "yyyy-MM-dd HH:mm:ss" (1900-01-01, where the app's dates begin, when unknown).
		public static JObject UserInfo(StoreData d, UserRecord user, BusServer bus)
		{
			DateTime birthday;
			if (!TryDate(user.birthday, out birthday))
				birthday = new DateTime(1900, 1, 1);
			JToken stats;
			d.wordStats.TryGetValue(user.login, out stats);
			return new JObject
			{
				["username"] = user.login,
				["fullName"] = user.name ?? "",
				["creationDate"] = user.registered ?? "",
				["birthday"] = birthday.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
				["cntRoots"] = stats is JContainer ? ((JContainer)stats).Count : 0,
				["country"] = user.country ?? "",
				["city"] = UserCity(user),
				["sex"] = user.sex,
				["distance"] = 0.0,
				["percent"] = 0.0,
				["openSessions"] = bus.Sessions(user.login).Count
			};
		}

		// Where the user lives: the city, else the home town.
		public static string UserCity(UserRecord user)
		{
			return !string.IsNullOrEmpty(user.city) ? user.city : user.homeTown ?? "";
		}

		static bool TryDate(string text, out DateTime date)
		{
			return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
		}

		static int? Age(string birthday)
		{
			DateTime b;
			if (!TryDate(birthday, out b))
				return null;
			DateTime today = DateTime.Today;
			int age = today.Year - b.Year;
			if (b.Date > today.AddYears(-age))
				age--;
			return age;
		}
	}
}
