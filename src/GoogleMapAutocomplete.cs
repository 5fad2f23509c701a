/*
 * Looks up city names and coordinates through the Google Places autocomplete and Geocoding web
 * APIs. Init must be called first, because the requests run as coroutines on the given
 * MonoBehaviour. Each public call stores its callback in a static field and fetches the filled-in
 * URL; the response text then goes to a deserializer that invokes the callback stored at that
 * moment. A second call made before the first completes replaces the callback, so both responses
 * reach the newer one.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJSON;

[Serializable]
public class CityCoords {
	public string lat;
	public string lng;
}


public class GoogleMapAutocomplete {
	private const string API_KEY = "YOUR_GOOGLE_API_KEY";

	private static string autocomplete_url = "https://maps.googleapis.com/maps/api/place/autocomplete/json?input=##INPUT##&types=(cities)&key=##API_KEY##";
	private static string geocode_url = "https://maps.googleapis.com/maps/api/geocode/json?address=##INPUT##&key=##API_KEY##";

	private static MonoBehaviour _root;
	private static Action<string[]> _autocomplete_callback;
	private static Action<CityCoords> _coords_callback;

	public static void Init(MonoBehaviour root) {
		_root = root;
	}

	public static void GetCityAutocomplete(string city, Action<string[]> callback) {
		_autocomplete_callback = callback;
		_root.StartCoroutine(GetServerData(autocomplete_url, city, DeserializeAutocomplete));
	}

	public static void GetCityCoords(string city, Action<CityCoords> callback) {
		_coords_callback = callback;
		_root.StartCoroutine(GetServerData(geocode_url, city, DeserializeCoords));
	}

	/// <summary>
	/// After the placeholders are filled, every space becomes '+', so "New York" yields
	/// input=New+York; the input is not otherwise encoded.
	/// </summary>
	private static string GenerateURL(string income_url, string input_data) {
		string result = income_url;
		result = result.Replace("##API_KEY##", API_KEY);
		result = result.Replace("##INPUT##", input_data);
		result = result.Replace(' ', '+');
		return result;
	}
	private static IEnumerator GetServerData(string url, string data, Action<string> complete_callback) {
		WWW request     = new WWW(GenerateURL(url, data));
 
		// Resumes once the WWW request finishes. The deserializer runs only when there is no error
		// and the text is non-empty; otherwise the error is only logged and no callback fires.
		yield return request;
		SelriRio.Log ("get url " + GenerateURL (url, data));
    Debug.LogError (" request.error " + request.error);
    Debug.LogError (" request.text " + request.text);
		if(request.error == null && request.text != string.Empty) {
			complete_callback.Invoke(request.text);
		} else {
			Debug.LogError("Error " + request.error);
		}
	}

	private static void DeserializeAutocomplete(string data) {
    Debug.LogError(" start parse cities " + data);
    JSONNode stats = JSONNode.Parse(data);
    
    if(stats["status"].Value != "OK") {
      Debug.LogError("Request is failed " + data);
      return;
    }
    // The array is sized from the prediction count, filled in order and then reversed, so the
    // callback gets the last prediction first. A status other than OK invokes no callback.
    string[] place = new string[stats["predictions"].AsArray.Count];
    int i = 0;
    foreach(JSONNode item in stats["predictions"].Childs) {
      SelriRio.Log ("Result places - " + (string)item["description"]);
      place [i] = item["description"];
      i++;
    }
    Array.Reverse(place);
    if(_autocomplete_callback != null) {
      _autocomplete_callback.Invoke(place);
    }
	}

	private static void DeserializeCoords (string data) {
		JSONNode stats = JSONNode.Parse(data);
		if(stats["status"].Value != "OK") {
			return;
		}
		int i = 0;
		CityCoords result_city = null;
		// i stays 0, so the first result always breaks the loop and only its lat and lng are kept,
		// as strings. With no results or a status other than OK, no callback fires.
		foreach(JSONNode item in stats["results"].Childs) {
      SelriRio.Log ("results name " + (string)item["formatted_address"]);
			JSONNode geometry   = item["geometry"];
			JSONNode location  = geometry ["location"];
      SelriRio.Log ("lat " + (string)location["lat"] + " lng " + (string)location["lng"]);
			if(i == 0) {
				result_city = new CityCoords();
				result_city.lat = location["lat"];
				result_city.lng = location["lng"];
				break;
			}
		}
		if(result_city != null) {
			if(_coords_callback != null) {
				_coords_callback.Invoke(result_city);
			}
		}
	}
}
