using System.Xml.Serialization;

/// <summary>
/// The OpenWeatherMap answer in XML mode (mode=xml), read by XmlSerializer into Info: the root
/// element "current" and the parts of it the app shows. All values are kept as the text of the
/// answer.
/// </summary>
public static class WeatherInfo
{
	[XmlRoot("current")]
	public class Info
	{
		[XmlElement("city")]
		public City City;
		[XmlElement("temperature")]
		public Temperature Temperature;
		[XmlElement("humidity")]
		public ValueUnit Humidity;
		[XmlElement("pressure")]
		public ValueUnit Pressure;
		[XmlElement("wind")]
		public Wind Wind;
		[XmlElement("clouds")]
		public ValueName Clouds;
		[XmlElement("weather")]
		public ValueName Weather;
		[XmlElement("lastupdate")]
		public ValueName Lastupdate;
	}

	public class City
	{
		[XmlAttribute("name")]
		public string Name;
		[XmlElement("coord")]
		public Coordinates Coordinates;
		[XmlElement("country")]
		public string Country;
		[XmlElement("sun")]
		public Sun Sun;
	}

	public class Coordinates
	{
		[XmlAttribute("lat")]
		public string Latitude;
		[XmlAttribute("lon")]
		public string Longitude;
	}

	public class Sun
	{
		[XmlAttribute("rise")]
		public string Rise;
		[XmlAttribute("set")]
		public string Set;
	}

	public class Temperature
	{
		[XmlAttribute("value")]
		public string Current;
		[XmlAttribute("min")]
		public string Min;
		[XmlAttribute("max")]
		public string Max;
	}

	public class Wind
	{
		[XmlElement("speed")]
		public ValueName Speed;
		[XmlElement("direction")]
		public Direction Direction;
	}

	public class Direction
	{
		[XmlAttribute("value")]
		public string Value;
		[XmlAttribute("code")]
		public string Code;
		[XmlAttribute("name")]
		public string Name;
	}

	public class ValueUnit
	{
		[XmlAttribute("value")]
		public string Value;
		[XmlAttribute("unit")]
		public string Unit;
	}

	public class ValueName
	{
		[XmlAttribute("value")]
		public string Value;
		[XmlAttribute("name")]
		public string Name;
	}
}
