// Stand-in of the SimpleJSON script: a small JSON parser giving nodes with the members the app reads (indexers, Value, Childs, AsArray, Count, AsDouble/AsFloat/AsBool, string conversion).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}

	/// <summary>A JSON value. A missing key or index answers a placeholder node that equals null and reads as empty.</summary>
	public class JSONNode
	{
		public virtual JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(); }
		}

		public virtual JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(); }
		}

		/// <summary>The text of a string, number or literal; "" for objects and arrays.</summary>
		public virtual string Value
		{
			get { return ""; }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual IEnumerable<JSONNode> Childs
		{
			get { yield break; }
		}

		public virtual JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public virtual double AsDouble
		{
			get
			{
				double v;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
			}
		}

		public virtual float AsFloat
		{
			get { return (float)AsDouble; }
		}

		public virtual bool AsBool
		{
			get
			{
				bool v;
				return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value);
			}
		}

		public override string ToString()
		{
			return Value;
		}

		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator)
			{
				return true;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static JSONNode Parse(string aJSON)
		{
			int i = 0;
			JSONNode node = ParseValue(aJSON, ref i);
			SkipSpace(aJSON, ref i);
			if (i < aJSON.Length)
			{
				throw new Exception("JSON Parse: unexpected text at " + i + ".");
			}
			return node;
		}

		static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i]))
			{
				i++;
			}
		}

		static JSONNode ParseValue(string s, ref int i)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length)
			{
				throw new Exception("JSON Parse: unexpected end.");
			}
			char c = s[i];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == '}')
				{
					i++;
					return obj;
				}
				while (true)
				{
					SkipSpace(s, ref i);
					string key = ParseString(s, ref i);
					SkipSpace(s, ref i);
					Expect(s, ref i, ':');
					obj.Add(key, ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',')
					{
						i++;
						continue;
					}
					Expect(s, ref i, '}');
					return obj;
				}
			}
			if (c == '[')
			{
				JSONArray array = new JSONArray();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ']')
				{
					i++;
					return array;
				}
				while (true)
				{
					array.Add(ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',')
					{
						i++;
						continue;
					}
					Expect(s, ref i, ']');
					return array;
				}
			}
			if (c == '"')
			{
				return new JSONData(ParseString(s, ref i));
			}
			int start = i;
			while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0)
			{
				i++;
			}
			if (i == start)
			{
				throw new Exception("JSON Parse: unexpected '" + c + "' at " + i + ".");
			}
			return new JSONData(s.Substring(start, i - start));
		}

		static void Expect(string s, ref int i, char c)
		{
			if (i >= s.Length || s[i] != c)
			{
				throw new Exception("JSON Parse: '" + c + "' expected at " + i + ".");
			}
			i++;
		}

		static string ParseString(string s, ref int i)
		{
			Expect(s, ref i, '"');
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				if (i >= s.Length)
				{
					throw new Exception("JSON Parse: unterminated string.");
				}
				char c = s[i++];
				if (c == '"')
				{
					return sb.ToString();
				}
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				char e = s[i++];
				switch (e)
				{
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'u':
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
						i += 4;
						break;
					default: sb.Append(e); break;
				}
			}
		}
	}

	/// <summary>A string, number or literal, kept as its text.</summary>
	public class JSONData : JSONNode
	{
		readonly string value;

		public JSONData(string aData)
		{
			value = aData;
		}

		public override string Value
		{
			get { return value; }
		}
	}

	public class JSONArray : JSONNode, IEnumerable
	{
		readonly List<JSONNode> list = new List<JSONNode>();

		public void Add(JSONNode aItem)
		{
			list.Add(aItem);
		}

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < list.Count ? list[aIndex] : new JSONLazyCreator(); }
		}

		public override int Count
		{
			get { return list.Count; }
		}

		public override IEnumerable<JSONNode> Childs
		{
			get { return list; }
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("[");
			for (int i = 0; i < list.Count; i++)
			{
				sb.Append(i > 0 ? "," : "").Append(Quoted(list[i]));
			}
			return sb.Append("]").ToString();
		}

		internal static string Quoted(JSONNode node)
		{
			return node is JSONData ? "\"" + node.Value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"" : node.ToString();
		}
	}

	public class JSONClass : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();

		public void Add(string aKey, JSONNode aItem)
		{
			members.RemoveAll(m => m.Key == aKey);
			members.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				foreach (KeyValuePair<string, JSONNode> m in members)
				{
					if (m.Key == aKey)
					{
						return m.Value;
					}
				}
				return new JSONLazyCreator();
			}
		}

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < members.Count ? members[aIndex].Value : new JSONLazyCreator(); }
		}

		public override int Count
		{
			get { return members.Count; }
		}

		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach (KeyValuePair<string, JSONNode> m in members)
				{
					yield return m.Value;
				}
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			for (int i = 0; i < members.Count; i++)
			{
				sb.Append(i > 0 ? "," : "").Append("\"").Append(members[i].Key).Append("\":").Append(JSONArray.Quoted(members[i].Value));
			}
			return sb.Append("}").ToString();
		}
	}

	/// <summary>What a missing key or index answers: equals null, reads as "", 0 or false, and has no children.</summary>
	public class JSONLazyCreator : JSONNode
	{
		public override JSONArray AsArray
		{
			get { return new JSONArray(); }
		}
	}
}
