// Stand-in of Unity's PlayerPrefs: keys and values kept in PlayerPrefs.json in the data folder; loaded at first use, written on each change.
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath
		{
			get { return Path.Combine(Application.DataFolder, "PlayerPrefs.json"); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					Load();
				}
				return values;
			}
		}

		internal static void Load()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath))
			{
				return;
			}
			JsonData data = JsonMapper.ToObject(File.ReadAllText(FilePath));
			foreach (string key in data.Keys)
			{
				JsonData v = data[key];
				if (v.IsInt || v.IsLong)
				{
					values[key] = (int)v;
				}
				else if (v.IsDouble)
				{
					values[key] = (float)(double)v;
				}
				else
				{
					values[key] = (string)v;
				}
			}
		}

		public static void Save()
		{
			if (values == null)
			{
				return;
			}
			JsonData data = new JsonData();
			data.SetJsonType(JsonType.Object);
			foreach (KeyValuePair<string, object> kv in values)
			{
				if (kv.Value is int)
				{
					data[kv.Key] = (int)kv.Value;
				}
				else if (kv.Value is float)
				{
					data[kv.Key] = (double)(float)kv.Value;
				}
				else
				{
					data[kv.Key] = (string)kv.Value;
				}
			}
			File.WriteAllText(FilePath, data.ToJson());
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			if (Values.TryGetValue(key, out v) && v is T)
			{
				return (T)v;
			}
			return defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static string GetString(string key)
		{
			return Get(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			if (Values.TryGetValue(key, out v) && v is int)
			{
				// A whole float is written without a fraction, and so reads back as an int.
				return (int)v;
			}
			return Get(key, defaultValue);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}
	}
}
