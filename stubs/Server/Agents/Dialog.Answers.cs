// The Dialog agent's answers: a plain stand-in of the dialog engine that answers each user message from the words it parses and the user's word statistics, as system messages over XMPP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class Dialog : Agent
	{
		// The XMPP server the assistant speaks through, set where the server is wired.
		public XmppServer Xmpp;

		// The questions a select offers at most.
		const int MaxChoices = 5;

		// Words that ask the assistant for a page of the app: the command it sends.
		static readonly Dictionary<string, string> PageCommands = new Dictionary<string, string>
		{
			{ "статистика", "stat" },
			{ "статистику", "stat" },
			{ "статистики", "stat" },
			{ "цель", "viewTargets" },
			{ "цели", "viewTargets" },
			{ "целей", "viewTargets" },
			{ "друзья", "friends" },
			{ "друзей", "friends" },
			{ "друга", "friends" }
		};

		// A word of this stem makes the assistant ask for a feedback picture (answered by sendFeedback).
		const string FeedbackStem = "отзы";

		// A body the user sent to system: Base64 of UTF-8 text, or chat states and answers as sent.
		void Answer(string login, string body)
		{
			string text = Decode(body);
			if (text == "chs:t" || text == "chs:a" || text == "chs:c" || text.Trim().Length == 0)
			{
				return;
			}
			List<JObject> pack;
			if (text.StartsWith("{"))
			{
				JObject answer;
				try
				{
					answer = JObject.Parse(text);
				}
				catch (JsonException)
				{
					return;
				}
				pack = AnswerToQuestion(login, answer);
			}
			else
			{
				pack = AnswerToText(login, text);
			}
			Send(login, pack);
		}

		static string Decode(string body)
		{
			try
			{
				return Encoding.UTF8.GetString(Convert.FromBase64String(body));
			}
			catch (FormatException)
			{
				return body;
			}
		}

		// Each message of the pack as a Base64 body, then "finish" that ends the pack.
		void Send(string login, List<JObject> pack)
		{
			pack.Add(new JObject { ["command"] = "finish" });
			foreach (JObject message in pack)
			{
				Xmpp.SendFromSystem(login, Convert.ToBase64String(Encoding.UTF8.GetBytes(message.ToString(Formatting.None))), null);
			}
		}

		// The answer to a message: the words it parsed, counted, with the user's statistics; a question about them
		// when the message asks one; the page a word names.
		List<JObject> AnswerToText(string login, string text)
		{
			List<string> words = Lexicon.Words(text);
			List<JObject> pack = new List<JObject>();
			if (words.Count == 0)
			{
				pack.Add(TextMessage("В сообщении «" + text.Trim() + "» нет ни одного слова.", null, new JArray()));
				return pack;
			}
			List<string> distinct = words.Distinct().ToList();
			JArray parsed = new JArray();
			List<string> fresh = new List<string>();
			Dictionary<string, int> counts = new Dictionary<string, int>();
			int total = 0;
			List<string> kin = null;
			string kinWord = null;
			Store.Change(d =>
			{
				foreach (string w in distinct)
				{
					if (!d.lexicon.ContainsKey(w))
					{
						fresh.Add(w);
					}
					Lexicon.Entry(d, w);
				}
				UserWords.Add(d, login, words, DateTime.UtcNow);
				Dictionary<string, int> used = UserWords.Uses(d, login).GroupBy(u => u.Word).ToDictionary(g => g.Key, g => g.Count());
				foreach (string w in distinct)
				{
					LexiconWord entry = d.lexicon[w];
					parsed.Add(new JObject { ["word"] = w, ["word_id"] = entry.id, ["syn_group"] = entry.group });
					counts[w] = used[w];
					List<string> similar = Lexicon.Kin(d, w).Where(used.ContainsKey).ToList();
					if (kin == null && similar.Count > 0)
					{
						kin = similar;
						kinWord = w;
					}
				}
				total = used.Values.Sum();
			});

			string subject = distinct.OrderByDescending(w => counts[w]).First();
			StringBuilder answer = new StringBuilder();
			answer.Append("Слов в сообщении: " + words.Count + " (" + string.Join(", ", distinct) + ").");
			answer.Append(fresh.Count == 0 ? " Все они мне уже знакомы." : " Новых для меня: " + fresh.Count + " (" + string.Join(", ", fresh) + ").");
			answer.Append(" Чаще всего вы пишете слово «" + subject + "»: " + counts[subject] + " раз. Всего вы написали мне " + total + " слов.");
			pack.Add(TextMessage(answer.ToString(), subject, parsed));

			if (distinct.Count > 3)
			{
				pack.Add(new JObject
				{
					["command"] = "hideBlock",
					["label"] = "Слова сообщения по частоте",
					["text"] = string.Join(", ", distinct.OrderByDescending(w => counts[w]).Select(w => w + " — " + counts[w])),
					["subject"] = subject,
					["parsed"] = parsed
				});
			}

			if (text.Contains("?") && distinct.Count > 1)
			{
				string question = "Какое слово в вашем вопросе главное?";
				pack.Add(TextMessage(question, null, new JArray()));
				JArray choices = new JArray();
				foreach (string w in distinct.Take(MaxChoices))
				{
					choices.Add(new JObject { ["name"] = parsed.First(p => (string)p["word"] == w)["word_id"].ToString(), ["label"] = w });
				}
				pack.Add(new JObject { ["command"] = "select", ["text"] = question, ["value"] = choices });
			}
			else if (distinct.Any(w => Lexicon.Stem(w) == FeedbackStem))
			{
				string quest = "Приложить картинку к отзыву «" + text.Trim() + "»?";
				pack.Add(TextMessage(quest, null, parsed));
				pack.Add(new JObject { ["command"] = "feedback", ["text"] = quest, ["quest"] = quest });
			}
			else if (kin != null)
			{
				pack.Add(TextMessage("Слово «" + kinWord + "» похоже на слова, которые вы писали раньше. Что вы имели в виду?", kinWord, parsed));
				JArray cases = new JArray(new[] { kinWord }.Concat(kin.Take(MaxChoices - 1)));
				pack.Add(new JObject
				{
					["command"] = "omonims",
					["text"] = "",
					["sentence"] = new JArray(words),
					["value"] = new JArray(new JObject { ["position"] = words.IndexOf(kinWord), ["word"] = kinWord, ["cases"] = cases })
				});
			}

			foreach (string w in distinct)
			{
				string command;
				if (PageCommands.TryGetValue(w, out command))
				{
					JObject page = new JObject { ["command"] = command, ["text"] = "" };
					if (command == "friends")
					{
						page["value"] = parsed.First(p => (string)p["word"] == w)["syn_group"];
					}
					pack.Add(page);
					break;
				}
			}
			pack.AddRange(LectureAsked(text));
			return pack;
		}

		// The answers the app sends back: a select choice or the chosen meanings of similar words.
		List<JObject> AnswerToQuestion(string login, JObject answer)
		{
			List<JObject> pack = new List<JObject>();
			string command = (string)answer["command"];
			if (command == "select")
			{
				string label = (string)answer["value"]?["label"] ?? (string)answer["value"]?["name"] ?? "";
				int count = 0;
				JArray parsed = Parsed(label, d =>
				{
					count = UserWords.Uses(d, login).Count(u => u.Word == label.ToLowerInvariant());
				});
				pack.Add(TextMessage("Вы выбрали «" + label + "». Это слово встречается в ваших сообщениях " + count + " раз.", label.ToLowerInvariant(), parsed));
			}
			else if (command == "omonims")
			{
				List<string> chosen = new List<string>();
				foreach (JToken item in (answer["value"] as JArray) ?? new JArray())
				{
					if (item["select"] != null)
					{
						chosen.Add((string)item["word"] + " — " + (string)item["select"]);
					}
				}
				string text = chosen.Count == 0 ? "Вы ничего не уточнили." : "Понятно: " + string.Join(", ", chosen) + ".";
				pack.Add(TextMessage(text, null, Parsed(text, null)));
			}
			return pack;
		}

		// {"text": "...", "toXmpp": bool}: the assistant says the text; with toXmpp it comes as a system message, else the message is the result.
		public string sayToMe(Job job)
		{
			string text = (string)job.Data["text"] ?? "";
			bool toXmpp = (bool?)job.Data["toXmpp"] ?? false;
			JObject message = TextMessage(text, null, Parsed(text, null));
			if (toXmpp)
			{
				Send(job.Login, new List<JObject> { message });
				return Response("OK");
			}
			return Response(message);
		}

		// The failed method's name (or {"l_id": n} of a lecture) after a licence refusal: the assistant tells the user
		// that it needs a licence and offers the payment page.
		public string payProcess(Job job)
		{
			string what = job.Input.Trim();
			string url = "http://" + NodeJSAgent.Domain + "/pay?user=" + Uri.EscapeDataString(job.Login);
			if (what.StartsWith("{"))
			{
				string lecture = (string)job.Data["l_id"] ?? "";
				what = "лекции " + lecture;
				url += "&l_id=" + Uri.EscapeDataString(lecture);
			}
			else
			{
				url += "&method=" + Uri.EscapeDataString(what);
			}
			string text = "Для " + (what.StartsWith("лекции") ? what : "«" + what + "»") + " нужна лицензия. Её можно оплатить на странице оплаты.";
			Send(job.Login, new List<JObject>
			{
				new JObject { ["command"] = "no_license", ["text"] = text },
				new JObject { ["command"] = "pay_url", ["url"] = url }
			});
			return Response("OK");
		}

		static JObject TextMessage(string text, string subject, JArray parsed)
		{
			JObject message = new JObject { ["command"] = "text", ["text"] = text, ["parsed"] = parsed };
			if (subject != null)
			{
				message["subject"] = subject;
			}
			return message;
		}

		// The parsed words of a text the assistant says: the lexicon's ids and groups of the words it knows.
		JArray Parsed(string text, Action<StoreData> alsoRead)
		{
			List<string> words = Lexicon.Words(text).Distinct().ToList();
			JArray parsed = new JArray();
			Store.Read(d =>
			{
				foreach (string w in words)
				{
					LexiconWord entry;
					if (d.lexicon.TryGetValue(w, out entry))
					{
						parsed.Add(new JObject { ["word"] = w, ["word_id"] = entry.id, ["syn_group"] = entry.group });
					}
				}
				if (alsoRead != null)
				{
					alsoRead(d);
				}
				return 0;
			});
			return parsed;
		}
	}
}
