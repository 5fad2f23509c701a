using System.Collections;
using System.Globalization;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Asks the Google Elevation API for the elevation of a point; Available turns true when the
/// answer is OK. Same pattern as GeoInfo and NearbyPlaces.
/// </summary>
public class Elevation
{
	private bool debugging;
	private MonoBehaviour monoBehaviour;
	private string apiKey;
	private bool available;
	private string elevationUrl = "https://maps.googleapis.com/maps/api/elevation/json?locations=##LAT##,##LNG##&key=##APIKEY##";

	public Elevation(bool debugging, MonoBehaviour monoBehaviour, string apiKey)
	{
		this.debugging = debugging;
		this.monoBehaviour = monoBehaviour;
		this.apiKey = apiKey;
	}

	public void Refresh(double latitude, double longitude)
	{
		Available = false;
		monoBehaviour.StartCoroutine(GetElevation(latitude, longitude));
	}

	IEnumerator GetElevation(double latitude, double longitude)
	{
		string url = elevationUrl;
		url = url.Replace("##LAT##", latitude.ToString(CultureInfo.InvariantCulture));
		url = url.Replace("##LNG##", longitude.ToString(CultureInfo.InvariantCulture));
		url = url.Replace("##APIKEY##", apiKey);

		WWW www = new WWW(url);
		yield return www;

		if (www.error == null && www.text != string.Empty && JSON.Parse(www.text)["status"].Value == "OK")
		{
			Available = true;
			if (debugging)
			{
				Debug.Log("#LWI# Elevation: " + JSON.Parse(www.text)["results"][0]["elevation"].Value);
			}
		}
		else if (debugging)
		{
			Debug.LogWarning("#LWI# Something went wrong when trying to get the Elevation");
			Debug.LogWarning("#LWI# GetElevation Error: " + www.error);
		}
	}

	public bool Available
	{
		get
		{
			return available;
		}
		set
		{
			available = value;
		}
	}
}
