// Stand-in of the Google place-autocomplete and geocode web APIs the app calls, answering from the town list of Data/towns.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public class Town
	{
		public string name;
		public string region;
		public string country;
		public double lat;
		public double lng;

		// As autocomplete describes it, e.g. "Riverton, North Province, Westland".
		public string Description { get { return name + ", " + region + ", " + country; } }
	}

	public class Places
	{
		// A reverse geocode answers the nearest town within this many kilometres.
		const double ReverseRadiusKm = 50;

		public static readonly string TownsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "towns.json");
		static List<Town> towns;

		public static List<Town> Towns
		{
			get
			{
				if (towns == null)
					towns = JsonConvert.DeserializeObject<List<Town>>(File.ReadAllText(TownsFile));
				return towns;
			}
		}

		public Places(HttpServer http)
		{
			http.Routes["maps/api/place/autocomplete/json"] = Autocomplete;
			http.Routes["maps/api/geocode/json"] = Geocode;
		}

		// The town a user's city text names ("Riverton" or a whole description), or null.
		public static Town Find(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;
			string name = text.Split(',')[0].Trim();
			return Towns.FirstOrDefault(t => string.Equals(t.name, name, StringComparison.OrdinalIgnoreCase));
		}

		// Great-circle distance in kilometres.
		public static double DistanceKm(double lat1, double lng1, double lat2, double lng2)
		{
			double r = Math.PI / 180;
			double a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lng2 - lng1) * r / 2), 2);
			return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
		}

		// The query value as typed: '+' for spaces, %-escapes decoded.
		static string Text(HttpListenerContext context, string name)
		{
			string raw = HttpServer.Query(context, name);
			return raw == null ? null : Uri.UnescapeDataString(raw.Replace('+', ' ')).Trim();
		}

		// ?input=<text>&types=(cities): {"status":"OK"|"ZERO_RESULTS","predictions":[{description, place_id, types}]} for towns whose name starts with the text or whose description holds it.
		void Autocomplete(HttpListenerContext context)
		{
			string input = Text(context, "input") ?? "";
			JArray predictions = new JArray();
			foreach (Town t in Towns)
			{
				if (input.Length > 0 && (t.name.StartsWith(input, StringComparison.OrdinalIgnoreCase) || t.Description.IndexOf(input, StringComparison.OrdinalIgnoreCase) >= 0))
					predictions.Add(new JObject { ["description"] = t.Description, ["place_id"] = "town-" + t.name, ["types"] = new JArray("locality", "political", "geocode") });
			}
			Write(context, new JObject { ["status"] = predictions.Count > 0 ? "OK" : "ZERO_RESULTS", ["predictions"] = predictions });
		}

		// ?address=<town> or ?latlng=<lat>,<lng>: {"status", "results":[{formatted_address, address_components, geometry.location, types}]}.
		void Geocode(HttpListenerContext context)
		{
			string address = Text(context, "address");
			string latlng = Text(context, "latlng");
			Town town = null;
			if (address != null)
			{
				town = Find(address);
			}
			else if (latlng != null)
			{
				string[] parts = latlng.Split(',');
				double lat, lng;
				if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat) && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lng))
					town = Towns.Where(t => DistanceKm(lat, lng, t.lat, t.lng) <= ReverseRadiusKm).OrderBy(t => DistanceKm(lat, lng, t.lat, t.lng)).FirstOrDefault();
			}
			JArray results = new JArray();
			if (town != null)
			{
				results.Add(new JObject
				{
					["formatted_address"] = town.Description,
					["address_components"] = new JArray(
						Component(town.name, "locality"),
						Component(town.region, "administrative_area_level_1"),
						Component(town.country, "country")),
					["geometry"] = new JObject { ["location"] = new JObject { ["lat"] = town.lat, ["lng"] = town.lng } },
					["types"] = new JArray("locality", "political")
				});
			}
			Write(context, new JObject { ["status"] = results.Count > 0 ? "OK" : "ZERO_RESULTS", ["results"] = results });
		}

		static JObject Component(string name, string type)
		{
			return new JObject { ["long_name"] = name, ["short_name"] = name, ["types"] = new JArray(type, "political") };
		}

		static void Write(HttpListenerContext context, JObject answer)
		{
			HttpServer.WriteBytes(context, 200, "application/json; charset=utf-8", System.Text.Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)));
		}
	}
}
