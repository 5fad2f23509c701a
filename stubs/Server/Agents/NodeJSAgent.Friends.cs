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
		// -> {"response":{"directFriends":[user info with distance in km and percent], "mirrorFriends":[the same]}}, nearest first, of the other active users
		// who are not yet friends. A user matches a search when: online (if asked), of the sex asked, within the ages asked, within SearchRadiusKm (searching
		// by distance), his stored words hold group N's root letter (a search by word: getLemmasSynGroup's group of a word is its first root letter's id),
		// and of the other sex than the searcher's (sexualPreferences). Direct: the user matches the search; mirror: he doesn't, but the searcher would match
		// the same search made by him (the pair's distance, the candidate's from the search's point, is the same both ways). percent: the roots of their
		// stored words the two have in common, as a share of all roots either has.
		public string searchForFriends(Job job)
		{
			JObject q = job.Data;
			bool online = (bool?)q["online"] ?? false;
			int? sex = (int?)q["sex"];
			int? minAge = (int?)q["minAge"];
			int? maxAge = (int?)q["maxAge"];
			int? group = (int?)q["group"];
			bool sexual = (bool?)q["sexualPreferences"] ?? false;
			bool byDistance = (bool?)q["searchByDistance"] ?? false;
			double lat = (double?)q["latitude"] ?? 0;
			double lng = (double?)q["longitude"] ?? 0;
			JObject answer = Store.Read(d =>
			{
				UserRecord me = Store.FindUser(d, job.Login);
				HashSet<string> myRoots = Roots(d, me.login);
				Func<UserRecord, double> km = user =>
				{
					Town town = Places.Find(UserCity(user));
					return town == null ? double.PositiveInfinity : Math.Round(Places.DistanceKm(lat, lng, town.lat, town.lng), 1);
				};
				Func<UserRecord, UserRecord, double, bool> matches = (user, searcher, distance) =>
				{
					int? age = Age(user.birthday);
					return !(online && Bus.Sessions(user.login).Count == 0) && (sex == null || user.sex == sex) && !(sexual && user.sex == searcher.sex)
						&& ((minAge == null && maxAge == null) || (age != null && !(age < minAge) && !(age > maxAge)))
						&& (!byDistance || distance <= SearchRadiusKm)
						&& (group == null || RootCatalog.Frequency(RootCatalog.Letters.Substring((int)group - 1, 1), UserWords.Uses(d, user.login)) > 0);
				};
				List<JObject> direct = new List<JObject>(), mirror = new List<JObject>();
				foreach (UserRecord user in d.users.Values)
				{
					if (user.login == job.Login || user.login == Store.SystemLogin || !user.active)
						continue;
					if (d.friends.Any(f => f.owner == job.Login && f.friend == user.login && (f.status == "Friend" || f.status == "Confirm")))
						continue;
					JObject info = UserInfo(d, user, Bus);
					HashSet<string> roots = Roots(d, user.login);
					info["percent"] = roots.Count + myRoots.Count == 0 ? 0.0 : (double)roots.Count(myRoots.Contains) / roots.Union(myRoots).Count();
					double distance = km(user);
					if (byDistance && !double.IsInfinity(distance))
						info["distance"] = distance;
					if (matches(user, me, distance))
						direct.Add(info);
					else if (matches(me, user, distance))
						mirror.Add(info);
				}
				return new JObject { ["directFriends"] = new JArray(direct.OrderBy(i => (double)i["distance"])), ["mirrorFriends"] = new JArray(mirror.OrderBy(i => (double)i["distance"])) };
			});
			return Response(answer);
		}

		// The roots of the user's stored words.
		static HashSet<string> Roots(StoreData d, string login)
		{
			return new HashSet<string>(UserWords.Uses(d, login).Select(u => RootCatalog.RootOfWord(u.Word)).Where(r => r.Length > 0));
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
