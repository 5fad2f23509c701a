using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class NearbyPlaces : NearbyPlacesProps {
    #region Members
    private bool debugging;
    private MonoBehaviour monoBehaviour;
    private string apiKey;
    private int radius;
    #endregion

    #region Const
    private string placesUrl = "https://maps.googleapis.com/maps/api/place/nearbysearch/json?location=##LAT##,##LNG##&radius=##RADIUS##&key=##APIKEY##";
    #endregion

    #region Events
    public delegate void NearbyPlacesAvailable();
    public static event NearbyPlacesAvailable OnNearbyPlacesAvailable;
    public delegate void NearbyPlacesFailed();
    public static event NearbyPlacesFailed OnNearbyPlacesFailed;
    #endregion

    #region Constructor
    public NearbyPlaces(bool debugging, MonoBehaviour monoBehaviour, string apiKey, int radius) {
        Debugging = debugging;
        MonoBehaviour = monoBehaviour;
        ApiKey = apiKey;
        Radius = radius;
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Initialize Nearby Places Request From The Lat and Lng
    /// </summary>
    /// <param name="latitude">Latitude of the nearby places search</param>
    /// <param name="longitude">Longitude of the nearby places search</param>
    public void Refresh(double latitude, double longitude) {
        Reset();
        Latitude = latitude;
        Longitude = longitude;
        MonoBehaviour.StartCoroutine(GetPlacesInfo());
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// Get the Places As A JSON String And Send It To Deserialize To Finish The Request
    /// </summary>
    /// <returns>The places info.</returns>
    private IEnumerator GetPlacesInfo() {
        if (Debugging) {
            Debug.Log("#LWI# Getting Nearby Places URL " + GeneratePlacesUrl(false));
        }
        WWW www = new WWW(GeneratePlacesUrl());
        yield return www;
        if (www.error == null && www.text != string.Empty) {
            PlacesResponse = www.text;
            DeserializePlaces(PlacesResponse);
        }
        else {
            if (Debugging) {
                Debug.LogWarning("#LWI# Something went wrong when trying to get the Nearby Places");
                Debug.LogWarning("#LWI# GetPlacesInfo Error: " + www.error);
            }
            if (OnNearbyPlacesFailed != null) {
                OnNearbyPlacesFailed();
            }
        }
    }

    /// <summary>
    /// Generate The Nearby Places Url
    /// </summary>
    /// <returns>The places URL.</returns>
    private string GeneratePlacesUrl(bool includeKey = true) {
        string placesUrl = PlacesUrl;
        placesUrl = placesUrl.Replace("##LAT##", Latitude.ToString(CultureInfo.InvariantCulture));
        placesUrl = placesUrl.Replace("##LNG##", Longitude.ToString(CultureInfo.InvariantCulture));
        placesUrl = placesUrl.Replace("##RADIUS##", Radius.ToString());
        placesUrl = placesUrl.Replace("##APIKEY##", includeKey ? ApiKey : "***");
        return placesUrl;
    }

    /// <summary>
    /// Deserialize The API Call JSON
    /// </summary>
    /// <returns>The places.</returns>
    /// <param name="jsonObj">Json object.</param>
    private void DeserializePlaces(string jsonObj) {
        //": Parsing the JSON string
        JSONNode jsonNode = JSONNode.Parse(jsonObj);
        if (jsonNode["status"].Value != "OK") {
            if (Debugging) {
                Debug.LogWarning ("#LWI# Something went wrong when trying to get the Nearby Places");
                Debug.LogWarning ("#LWI# GetPlacesInfo Error: " + PlacesResponse);
            }
            if (OnNearbyPlacesFailed != null) {
                OnNearbyPlacesFailed ();
            }
            return;
        }
        if (Debugging) {
            Debug.Log("#LWI# Successfully pulled Nearby Places");
        }
        foreach (JSONNode info in jsonNode["results"].Childs) {
            Place place = new Place();
            place.Name = (string)info["name"];
            place.Vicinity = (string)info["vicinity"];
            foreach (JSONNode type in info["types"].AsArray) {
                place.Types.Add((string)type);
            }
            place.Latitude = info["geometry"]["location"]["lat"].AsDouble;
            place.Longitude = info["geometry"]["location"]["lng"].AsDouble;
            if (!string.IsNullOrEmpty(info["rating"].Value)) {
                place.Rating = info["rating"].AsFloat;
            }
            place.IconUrl = info["icon"].Value;
            if (info["opening_hours"].Count != 0) {
                place.Open = info["opening_hours"]["open_now"].AsBool;
            }
            Places.Add(place);
        }
        Available = true;
        if (Debugging) {
            Debug.Log("#LWI# Full Nearby Places String For Custom Purpose: " + PlacesResponse);
            Debug.Log("#LWI# Nearby Places is now available");
        }
        if (OnNearbyPlacesAvailable != null) {
            OnNearbyPlacesAvailable();
        }
    }

    private void Reset() {
        Available = false;
        PlacesResponse = string.Empty;
        Places = new List<Place>();
    }
    #endregion

    #region Properties
    /// <summary>
    /// Getter and Setter for debugging module
    /// </summary>
    /// <value><c>true</c> if debugging; otherwise, <c>false</c>.</value>
    public bool Debugging {
        get { return debugging; }
        set { debugging = value; }
    }
    /// <summary>
    /// Getter and Setter for alter the start routine of this module
    /// </summary>
    /// <value>The mono behaviour.</value>
    public MonoBehaviour MonoBehaviour {
        get { return monoBehaviour; }
        set { monoBehaviour = value; }
    }
    /// <summary>
    /// Getter and Setter for the GooglePlaces Api Key
    /// </summary>
    /// <value>The API key.</value>
    public string ApiKey {
        get { return apiKey; }
        set { apiKey = value; }
    }
    /// <summary>
    /// Getter and Setter for the Places Url String
    /// </summary>
    /// <value>The places URL.</value>
    public string PlacesUrl {
        get { return placesUrl; }
        set { placesUrl = value; }
    }
    /// <summary>
    /// Getter and Setter for the Serch radius in meters
    /// </summary>
    /// <value>The radius.</value>
    public int Radius {
        get { return radius; }
        set { radius = value; }
    }
    #endregion
}
