// Stand-ins of the location web APIs the app calls (ipinfo, OpenWeatherMap current weather, Google elevation and nearby places) and of the
// payment page: each answer is computed from the request's position (no weather, terrain or place data can be had here: they are modelled).
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStub
{
	public class LocationApis
	{
		// The town a position is named after lies within this many kilometres.
		const double TownRadiusKm = 100;

		readonly Store store;
		readonly BusServer bus;

		public LocationApis(HttpServer http, Store store, BusServer bus)
		{
			this.store = store;
			this.bus = bus;
			http.Routes["geo"] = IpInfo;
			http.Routes["data/2.5/weather"] = Weather;
			http.Routes["maps/api/elevation/json"] = Elevation;
			http.Routes["maps/api/place/nearbysearch/json"] = NearbyPlaces;
			http.Routes["pay"] = Pay;
		}

		// ipinfo.io/geo: {"ip":"<the caller's address>","loc":"lat,lng"}; the position is the town of the user who logged in last among those
		// connected to the bus (the app asks from the machine it logged in from); without one, no "loc" (ipinfo's answer for an unknown place).
		void IpInfo(HttpListenerContext context)
		{
			JObject answer = new JObject { ["ip"] = context.Request.RemoteEndPoint.Address.ToString() };
			Town town = store.Read(d => d.users.Values
				.Where(u => bus.Sessions(u.login).Count > 0)
				.OrderByDescending(u => u.lastLogin ?? "")
				.Select(u => Places.Find(NodeJSAgent.UserCity(u)))
				.FirstOrDefault(t => t != null));
			if (town != null)
				answer["loc"] = town.lat.ToString(CultureInfo.InvariantCulture) + "," + town.lng.ToString(CultureInfo.InvariantCulture);
			WriteJson(context, answer);
		}

		// ?lat=&lon=&mode=xml&lang=&units=metric|imperial|kelvin: the XML <current> document WeatherInfo.Info reads. The weather is a model of
		// the place and time: temperature by latitude, season and hour, sunrise and sunset by the sun's position, the town of the town list.
		void Weather(HttpListenerContext context)
		{
			double lat = Number(context, "lat");
			double lon = Number(context, "lon");
			string units = HttpServer.Query(context, "units") ?? "kelvin";
			DateTime now = DateTime.UtcNow;
			double solarHour = (now.TimeOfDay.TotalHours + lon / 15 + 24) % 24;
			double season = Math.Cos(2 * Math.PI * (now.DayOfYear - 200) / 365.0) * Math.Sign(lat);
			double celsius = 28 - 0.45 * Math.Abs(lat) + 0.3 * Math.Abs(lat) * season + 4 * Math.Cos(2 * Math.PI * (solarHour - 15) / 24);
			double clouds = Math.Round(50 + 45 * Math.Sin(lat * 0.7 + lon * 0.3 + now.DayOfYear));
			double windDegree = (lat * 37 + lon * 11 + now.DayOfYear * 23) % 360;
			if (windDegree < 0)
				windDegree += 360;
			double windSpeed = Math.Round(2 + 3 * Math.Abs(Math.Sin(lat + lon + now.DayOfYear)), 1);
			double elevation = ElevationAt(lat, lon);
			Town town = Nearest(lat, lon);
			string[] compass = { "N", "NE", "E", "SE", "S", "SW", "W", "NW" };
			string[] compassNames = { "North", "NorthEast", "East", "SouthEast", "South", "SouthWest", "West", "NorthWest" };
			int point = (int)Math.Round(windDegree / 45) % 8;
			string sky = clouds < 10 ? "clear sky" : clouds < 30 ? "few clouds" : clouds < 60 ? "scattered clouds" : clouds < 85 ? "broken clouds" : "overcast clouds";
			string unit = units == "metric" ? "celsius" : units == "imperial" ? "fahrenheit" : "kelvin";

			Func<double, string> t = c => Math.Round(units == "metric" ? c : units == "imperial" ? c * 9 / 5 + 32 : c + 273.15, 2).ToString(CultureInfo.InvariantCulture);
			DateTime rise, set;
			SunTimes(lat, lon, now, out rise, out set);
			XElement current = new XElement("current",
				new XElement("city", new XAttribute("id", 0), new XAttribute("name", town != null ? town.name : ""),
					new XElement("coord", new XAttribute("lon", Invariant(lon)), new XAttribute("lat", Invariant(lat))),
					new XElement("country", town != null ? town.country : ""),
					new XElement("sun", new XAttribute("rise", rise.ToString("yyyy-MM-ddTHH:mm:ss")), new XAttribute("set", set.ToString("yyyy-MM-ddTHH:mm:ss")))),
				new XElement("temperature", new XAttribute("value", t(celsius)), new XAttribute("min", t(celsius - 2)), new XAttribute("max", t(celsius + 2)), new XAttribute("unit", unit)),
				new XElement("humidity", new XAttribute("value", Math.Round(40 + clouds / 2)), new XAttribute("unit", "%")),
				new XElement("pressure", new XAttribute("value", Math.Round(1013 - elevation / 8.3)), new XAttribute("unit", "hPa")),
				new XElement("wind",
					new XElement("speed", new XAttribute("value", Invariant(windSpeed)), new XAttribute("name", windSpeed < 3.4 ? "Light breeze" : "Gentle Breeze")),
					new XElement("direction", new XAttribute("value", Math.Round(windDegree)), new XAttribute("code", compass[point]), new XAttribute("name", compassNames[point]))),
				new XElement("clouds", new XAttribute("value", clouds), new XAttribute("name", sky)),
				new XElement("weather", new XAttribute("number", 800), new XAttribute("value", sky), new XAttribute("icon", "01d")),
				new XElement("lastupdate", new XAttribute("value", now.ToString("yyyy-MM-ddTHH:mm:ss"))));
			byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + current.ToString(SaveOptions.DisableFormatting));
			HttpServer.WriteBytes(context, 200, "application/xml; charset=utf-8", bytes);
		}

		// ?locations=<lat>,<lng>: {"status":"OK","results":[{"elevation", "location":{lat,lng}, "resolution"}]}.
		void Elevation(HttpListenerContext context)
		{
			string[] parts = Uri.UnescapeDataString(HttpServer.Query(context, "locations") ?? "").Split(',');
			double lat, lng;
			if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat) || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lng))
			{
				WriteJson(context, new JObject { ["status"] = "INVALID_REQUEST", ["results"] = new JArray() });
				return;
			}
			WriteJson(context, new JObject
			{
				["status"] = "OK",
				["results"] = new JArray(new JObject { ["elevation"] = ElevationAt(lat, lng), ["location"] = new JObject { ["lat"] = lat, ["lng"] = lng }, ["resolution"] = 1000.0 })
			});
		}

		// A smooth made-up relief in metres: there is no terrain data here.
		static double ElevationAt(double lat, double lng)
		{
			return Math.Round(Math.Max(0, 180 + 140 * Math.Sin(lat * 0.9) * Math.Cos(lng * 0.7) + 60 * Math.Sin(lat * 3.1 + lng * 2.3)), 1);
		}

		// ?location=<lat>,<lng>&radius=<m>: {"status","results":[{name, vicinity, types, geometry.location, rating, icon, opening_hours.open_now}]}:
		// one place of each kind spread around the point within the radius, named after the nearest town; open from 8 to 22 local solar time.
		void NearbyPlaces(HttpListenerContext context)
		{
			string[] parts = Uri.UnescapeDataString(HttpServer.Query(context, "location") ?? "").Split(',');
			double lat, lng, radius;
			if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat) || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lng)
				|| !double.TryParse(HttpServer.Query(context, "radius") ?? "", NumberStyles.Float, CultureInfo.InvariantCulture, out radius) || radius <= 0)
			{
				WriteJson(context, new JObject { ["status"] = "INVALID_REQUEST", ["results"] = new JArray() });
				return;
			}
			string[][] kinds = { new[] { "cafe", "Кафе" }, new[] { "pharmacy", "Аптека" }, new[] { "park", "Парк" }, new[] { "library", "Библиотека" }, new[] { "bus_station", "Остановка" } };
			Town town = Nearest(lat, lng);
			double solarHour = (DateTime.UtcNow.TimeOfDay.TotalHours + lng / 15 + 24) % 24;
			JArray results = new JArray();
			for (int i = 0; i < kinds.Length; i++)
			{
				double distance = radius * (i + 1) / (kinds.Length + 1);
				double angle = 2 * Math.PI * i / kinds.Length;
				double placeLat = lat + distance * Math.Cos(angle) / 111320;
				double placeLng = lng + distance * Math.Sin(angle) / (111320 * Math.Max(0.01, Math.Cos(lat * Math.PI / 180)));
				results.Add(new JObject
				{
					["name"] = kinds[i][1] + (town != null ? " (" + town.name + ")" : ""),
					["vicinity"] = Math.Round(distance) + " м от точки" + (town != null ? ", " + town.name : ""),
					["types"] = new JArray(kinds[i][0], "point_of_interest", "establishment"),
					["geometry"] = new JObject { ["location"] = new JObject { ["lat"] = placeLat, ["lng"] = placeLng } },
					["rating"] = Math.Round(3 + 2 * Math.Abs(Math.Sin(placeLat * 1000 + placeLng * 1000)), 1),
					["icon"] = "http://localhost/icons/" + kinds[i][0] + ".png",
					["opening_hours"] = new JObject { ["open_now"] = kinds[i][0] == "park" || kinds[i][0] == "bus_station" || (solarHour >= 8 && solarHour < 22) }
				});
			}
			WriteJson(context, new JObject { ["status"] = "OK", ["results"] = results });
		}

		// localhost/pay?...: the payment page the PayPal URL of JavaAgent.getPaymentUrl (order=N) and the assistant's licence offer open;
		// the stand-in takes no payment.
		void Pay(HttpListenerContext context)
		{
			string order = HttpServer.Query(context, "order");
			bool known = order != null && store.Read(d => d.paymentOrders.Any(o => (string)o["id"] == order));
			HttpServer.WriteText(context, 200, (known ? "Заказ " + order + " не оплачен" : "Оплата") + ": здесь платежи не принимаются");
		}

		static Town Nearest(double lat, double lng)
		{
			return Places.Towns.Where(t => Places.DistanceKm(lat, lng, t.lat, t.lng) <= TownRadiusKm).OrderBy(t => Places.DistanceKm(lat, lng, t.lat, t.lng)).FirstOrDefault();
		}

		// Sunrise and sunset (UTC) of today at the place, by the sun's declination; the polar day and night give noon for both.
		static void SunTimes(double lat, double lng, DateTime now, out DateTime rise, out DateTime set)
		{
			double declination = -23.44 * Math.Cos(2 * Math.PI * (now.DayOfYear + 10) / 365.0) * Math.PI / 180;
			double cosHour = -Math.Tan(lat * Math.PI / 180) * Math.Tan(declination);
			double halfDay = Math.Acos(Math.Max(-1, Math.Min(1, cosHour))) * 180 / Math.PI / 15;
			double noon = 12 - lng / 15;
			rise = now.Date.AddHours(noon - halfDay);
			set = now.Date.AddHours(noon + halfDay);
		}

		static double Number(HttpListenerContext context, string name)
		{
			double v;
			double.TryParse(HttpServer.Query(context, name) ?? "", NumberStyles.Float, CultureInfo.InvariantCulture, out v);
			return v;
		}

		static string Invariant(double v)
		{
			return v.ToString(CultureInfo.InvariantCulture);
		}

		static void WriteJson(HttpListenerContext context, JObject answer)
		{
			HttpServer.WriteBytes(context, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)));
		}
	}
}
