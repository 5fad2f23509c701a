/// <summary>
/// The state of a weather request, as GeoProps and NearbyPlacesProps are for theirs.
/// </summary>
public class WeatherProps
{
	private bool available;
	private double latitude;
	private double longitude;
	private WeatherInfo.Info info;

	public bool Available
	{
		get { return available; }
		set { available = value; }
	}

	public double Latitude
	{
		get { return latitude; }
		set { latitude = value; }
	}

	public double Longitude
	{
		get { return longitude; }
		set { longitude = value; }
	}

	/// <summary>
	/// The weather service's answer, null until it has come.
	/// </summary>
	public WeatherInfo.Info Info
	{
		get { return info; }
		set { info = value; }
	}
}
