// Stand-in of JsonFx's JsonReader: Deserialize<T> hands the work to Newtonsoft.Json and gives untyped objects back as Dictionary<string, object> and arrays as object[], as JsonFx did.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public class JsonReader
	{
		static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			DateParseHandling = DateParseHandling.None,
			Culture = CultureInfo.InvariantCulture,
			Converters = { new UntypedConverter(), new IntegerConverter() }
		};

		public static T Deserialize<T>(string value)
		{
			return JsonConvert.DeserializeObject<T>(value, Settings);
		}

		/// <summary>Converts any JSON number (or numeric string) to an integer member, as JsonFx's type coercion did: 2.0 gives 2.</summary>
		class IntegerConverter : JsonConverter
		{
			static readonly Type[] Types = { typeof(int), typeof(long), typeof(short), typeof(byte), typeof(uint), typeof(ulong), typeof(ushort), typeof(sbyte) };

			public override bool CanConvert(Type objectType)
			{
				return Array.IndexOf(Types, objectType) >= 0;
			}

			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				JToken token = JToken.Load(reader);
				if (token.Type == JTokenType.Null)
				{
					return Activator.CreateInstance(objectType);
				}
				return Convert.ChangeType(((JValue)token).Value, objectType, CultureInfo.InvariantCulture);
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>Fills members declared as object with plain values: Dictionary<string, object>, object[], string, int/long/double, bool or null.</summary>
		class UntypedConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(object);
			}

			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				return Plain(JToken.Load(reader));
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}

			static object Plain(JToken token)
			{
				switch (token.Type)
				{
					case JTokenType.Object:
						Dictionary<string, object> members = new Dictionary<string, object>();
						foreach (JProperty property in ((JObject)token).Properties())
						{
							members[property.Name] = Plain(property.Value);
						}
						return members;
					case JTokenType.Array:
						JArray array = (JArray)token;
						object[] items = new object[array.Count];
						for (int i = 0; i < items.Length; i++)
						{
							items[i] = Plain(array[i]);
						}
						return items;
					case JTokenType.Integer:
						long number = (long)token;
						if (number >= int.MinValue && number <= int.MaxValue)
						{
							return (int)number;
						}
						return number;
					case JTokenType.Null:
					case JTokenType.Undefined:
						return null;
					default:
						return ((JValue)token).Value;
				}
			}
		}
	}
}
