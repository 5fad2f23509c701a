// Stand-in of the Answer agent: answers questions about the user (name, town, birthday, friends, words) and the date and time, from the store.
using System;
using System.Globalization;
using System.Linq;

namespace ServerStub
{
	public partial class Answer : Agent
	{
		// {"key":"<question>"} -> {"response":"<answer>"}
		public string answerQuestion(Job job)
		{
			string question = ((string)job.Data["key"] ?? "").Trim();
			string q = question.ToLowerInvariant();
			CultureInfo ru = new CultureInfo("ru-RU");
			string answer = Store.Read(d =>
			{
				UserRecord user = Store.FindUser(d, job.Login);
				if (q.Contains("зовут") || q.Contains("имя"))
					return "Вас зовут " + (string.IsNullOrEmpty(user.name) ? user.login : user.name) + ".";
				if (q.Contains("живу") || q.Contains("город"))
					return string.IsNullOrEmpty(user.city) && string.IsNullOrEmpty(user.homeTown) ? "Вы не указали свой город." : "Ваш город: " + (string.IsNullOrEmpty(user.city) ? user.homeTown : user.city) + ".";
				if (q.Contains("стран"))
					return string.IsNullOrEmpty(user.country) ? "Вы не указали свою страну." : "Ваша страна: " + user.country + ".";
				if (q.Contains("родил") || q.Contains("рождени") || q.Contains("лет"))
				{
					DateTime birthday;
					if (!DateTime.TryParse(user.birthday, CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday))
						return "Вы не указали дату рождения.";
					int age = DateTime.Today.Year - birthday.Year;
					if (birthday.Date > DateTime.Today.AddYears(-age))
						age--;
					return "Вы родились " + birthday.ToString("d MMMM yyyy", ru) + ", вам " + age + ".";
				}
				if (q.Contains("друз") || q.Contains("друг"))
					return "Друзей у вас: " + d.friends.Count(f => f.owner == user.login && f.status == "Friend") + ".";
				if (q.Contains("слов"))
				{
					var uses = UserWords.Uses(d, user.login);
					return "Вы написали слов: " + uses.Count + ", разных: " + uses.Select(u => u.Word).Distinct().Count() + ".";
				}
				if (q.Contains("час") || q.Contains("время"))
					return "Сейчас " + DateTime.Now.ToString("HH:mm", ru) + ".";
				if (q.Contains("число") || q.Contains("дата") || q.Contains("день") || q.Contains("сегодня"))
					return "Сегодня " + DateTime.Now.ToString("dddd, d MMMM yyyy", ru) + ".";
				return null;
			});
			return Response(answer ?? "Я не знаю ответа на вопрос «" + question + "».");
		}
	}
}
