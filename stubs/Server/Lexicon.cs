// The backend stand-in's word list: each word users write to the assistant or add to their dictionary gets an id and a word group (the words of one stem share it), kept in the store.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ServerStub
{
	public class LexiconWord
	{
		public int id;
		public int group;
		// Added by a user as a correct spelling (addNewWordFromUser).
		public bool added;
	}

	public partial class StoreData
	{
		// Words by their lower-case text.
		public Dictionary<string, LexiconWord> lexicon = new Dictionary<string, LexiconWord>();
	}

	public static class Lexicon
	{
		// The letters the stem of a word is taken from: words with the same first letters share a group.
		const int StemLength = 4;

		// The words of a text: runs of letters, lower-case, in order.
		public static List<string> Words(string text)
		{
			List<string> words = new List<string>();
			StringBuilder word = new StringBuilder();
			foreach (char c in (text ?? "") + " ")
			{
				if (char.IsLetter(c))
				{
					word.Append(char.ToLowerInvariant(c));
				}
				else if (word.Length > 0)
				{
					words.Add(word.ToString());
					word.Clear();
				}
			}
			return words;
		}

		public static string Stem(string word)
		{
			return word.Length <= StemLength ? word : word.Substring(0, StemLength);
		}

		// The entry of a word, made if it is new: the next id, and the group of a known word of the same stem or a new group.
		public static LexiconWord Entry(StoreData d, string word)
		{
			LexiconWord entry;
			if (d.lexicon.TryGetValue(word, out entry))
			{
				return entry;
			}
			string stem = Stem(word);
			KeyValuePair<string, LexiconWord> kin = d.lexicon.FirstOrDefault(w => Stem(w.Key) == stem);
			int group = kin.Value != null ? kin.Value.group : d.lexicon.Values.Select(w => w.group).DefaultIfEmpty(0).Max() + 1;
			entry = new LexiconWord { id = d.lexicon.Count + 1, group = group };
			d.lexicon[word] = entry;
			return entry;
		}

		// The text of the word with this id, or null.
		public static string WordOf(StoreData d, int id)
		{
			return d.lexicon.Where(w => w.Value.id == id).Select(w => w.Key).FirstOrDefault();
		}

		// The other words of the word's group.
		public static List<string> Kin(StoreData d, string word)
		{
			LexiconWord entry;
			if (!d.lexicon.TryGetValue(word, out entry))
			{
				return new List<string>();
			}
			return d.lexicon.Where(w => w.Value.group == entry.group && w.Key != word).Select(w => w.Key).ToList();
		}
	}
}
