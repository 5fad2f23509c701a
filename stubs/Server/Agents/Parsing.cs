// Stand-in of the Parsing agent: a small rule-based parse of a Russian sentence (word classes by their endings) into its subject,
// object, rheme, tense, dominant/dependent word pairs and the DOT edges of its tree.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public partial class Parsing : Agent
	{
		enum Kind { Noun, Pronoun, Adjective, Verb, Auxiliary, Preposition, Conjunction, Particle, Question, Adverb }

		static readonly string[] Prepositions = { "в", "во", "на", "с", "со", "к", "ко", "по", "о", "об", "обо", "от", "до", "из", "у", "за", "над", "под", "при", "про", "без", "для", "через", "между", "перед", "около" };
		static readonly string[] Conjunctions = { "и", "а", "но", "или", "да", "что", "чтобы", "если", "когда" };
		static readonly string[] Particles = { "не", "ни", "ли", "же", "бы", "ведь", "только" };
		static readonly string[] Pronouns = { "я", "ты", "он", "она", "оно", "мы", "вы", "они", "кто", "меня", "тебя", "его", "её", "нас", "вас", "их", "мне", "тебе", "ему", "ей", "нам", "вам", "им" };
		static readonly string[] Possessives = { "мой", "моя", "моё", "мое", "мои", "твой", "твоя", "твоё", "твои", "наш", "наша", "наше", "наши", "ваш", "ваша", "ваше", "ваши", "свой", "своя", "своё", "свои", "этот", "эта", "это", "эти", "тот", "та", "те" };
		static readonly string[] Adverbs = { "вчера", "сегодня", "завтра", "сейчас", "теперь", "тогда", "здесь", "там", "тут", "очень", "уже", "ещё", "еще", "всегда", "никогда", "часто", "редко", "быстро", "медленно", "хорошо", "плохо", "много", "мало" };
		static readonly string[] Questions = { "где", "куда", "откуда", "почему", "зачем", "как", "сколько", "какой", "какая", "какое", "какие", "чей" };
		static readonly string[] Auxiliaries = { "буду", "будешь", "будет", "будем", "будете", "будут" };
		static readonly string[] VerbEndings = { "ться", "тся", "ть", "ти", "ешь", "ёшь", "ишь", "ете", "ёте", "ите", "ет", "ёт", "ит", "ем", "ём", "им", "ют", "ут", "ат", "ят", "ла", "ло", "ли", "лся", "лась", "лось", "лись", "ал", "ял", "ил", "ел", "ыл", "ул", "ол" };
		static readonly string[] AdjectiveEndings = { "ый", "ий", "ой", "ая", "яя", "ое", "ее", "ые", "ие", "ого", "его", "ому", "ему", "ым", "ыми", "ими", "ую", "юю", "ых", "их" };
		static readonly string[] PastEndings = { "л", "ла", "ло", "ли", "лся", "лась", "лось", "лись" };

		// {"txt":"<sentence>","fixOmonims":1} -> {objective, subject, rheme, tense, all_pairs:{pair_array:[{dom, dep}]}, digraph}
		public string askPerfectQuestion(Job job)
		{
			List<string> words = UserWords.Split((string)job.Data["txt"]);
			if (words.Count == 0)
				throw new JobError("Пустое предложение");
			List<Kind> kinds = words.Select(Classify).ToList();
			int[] head = Enumerable.Repeat(-1, words.Count).ToArray();

			int verb = kinds.FindIndex(k => k == Kind.Verb);
			int aux = kinds.FindIndex(k => k == Kind.Auxiliary);
			if (verb < 0)
				verb = aux;
			int subject = -1;
			int objective = -1;
			for (int i = 0; i < words.Count; i++)
			{
				bool afterPreposition = i > 0 && kinds[i - 1] == Kind.Preposition;
				bool nominal = kinds[i] == Kind.Noun || kinds[i] == Kind.Pronoun;
				if (nominal && !afterPreposition && subject < 0 && (verb < 0 || i < verb))
					subject = i;
				else if (nominal && objective < 0 && i > verb && i != subject)
					objective = i;
			}
			if (subject < 0)
				subject = kinds.FindIndex(k => k == Kind.Noun || k == Kind.Pronoun);
			int top = verb >= 0 ? verb : subject >= 0 ? subject : 0;

			for (int i = 0; i < words.Count; i++)
			{
				if (i == top)
					continue;
				if (kinds[i] == Kind.Adjective || kinds[i] == Kind.Particle)
					head[i] = NextOf(kinds, i, Kind.Noun, Kind.Pronoun, Kind.Verb, Kind.Auxiliary);
				else if ((kinds[i] == Kind.Noun || kinds[i] == Kind.Pronoun) && i > 0 && kinds[i - 1] == Kind.Preposition)
					head[i] = i - 1;
				else if (kinds[i] == Kind.Verb && aux >= 0 && aux != i)
					head[i] = aux;
				if (head[i] < 0 || head[i] == i)
					head[i] = top;
			}

			JArray pairs = new JArray();
			string digraph = "";
			for (int i = 0; i < words.Count; i++)
				digraph += "n" + i + " [label=\"" + words[i] + "\"];";
			for (int i = 0; i < words.Count; i++)
			{
				if (i == top)
					continue;
				pairs.Add(new JObject { ["dom"] = words[head[i]], ["dep"] = words[i] });
				digraph += "n" + head[i] + " -- n" + i + ";";
			}

			return new JObject
			{
				["objective"] = objective >= 0 ? Group(words, kinds, objective) : "",
				["subject"] = subject >= 0 ? Group(words, kinds, subject) : "",
				["rheme"] = string.Join(" ", words.Where((w, i) => i != subject && !(i < subject && kinds[i] == Kind.Adjective))),
				["tense"] = Tense(words, kinds, verb, aux),
				["all_pairs"] = new JObject { ["pair_array"] = pairs },
				["digraph"] = digraph
			}.ToString(Newtonsoft.Json.Formatting.None);
		}

		static Kind Classify(string w)
		{
			if (Prepositions.Contains(w))
				return Kind.Preposition;
			if (Conjunctions.Contains(w))
				return Kind.Conjunction;
			if (Particles.Contains(w))
				return Kind.Particle;
			if (Pronouns.Contains(w))
				return Kind.Pronoun;
			if (Questions.Contains(w))
				return Kind.Question;
			if (Possessives.Contains(w))
				return Kind.Adjective;
			if (Adverbs.Contains(w))
				return Kind.Adverb;
			if (Auxiliaries.Contains(w))
				return Kind.Auxiliary;
			if (w.Length > 3 && AdjectiveEndings.Any(e => w.EndsWith(e)))
				return Kind.Adjective;
			// A short word with a verb's ending is taken for a noun ("брат", "свет").
			if (VerbEndings.Any(e => w.EndsWith(e) && w.Length >= e.Length + 3))
				return Kind.Verb;
			return Kind.Noun;
		}

		static int NextOf(List<Kind> kinds, int i, params Kind[] wanted)
		{
			for (int j = i + 1; j < kinds.Count; j++)
			{
				if (wanted.Contains(kinds[j]))
					return j;
			}
			return -1;
		}

		// A noun with the adjectives just before it.
		static string Group(List<string> words, List<Kind> kinds, int noun)
		{
			int first = noun;
			while (first > 0 && kinds[first - 1] == Kind.Adjective)
				first--;
			return string.Join(" ", words.Skip(first).Take(noun - first + 1));
		}

		static string Tense(List<string> words, List<Kind> kinds, int verb, int aux)
		{
			if (verb < 0)
				return "";
			if (aux >= 0)
				return "будущее";
			if (PastEndings.Any(e => words[verb].EndsWith(e)))
				return "прошедшее";
			if (words[verb].EndsWith("ть") || words[verb].EndsWith("ться") || words[verb].EndsWith("ти"))
				return "инфинитив";
			return "настоящее";
		}
	}
}
