using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class GeoInfo : GeoProps
{
    private bool debugging;
    private MonoBehaviour monoBehaviour;
    private string apiKey;
    private string geoUrl = "https://maps.googleapis.com/maps/api/geocode/json?latlng=##LAT##,##LNG##&language=en-us&result_type=street_address&key=##APIKEY##";

    public GeoInfo(bool debugging, MonoBehaviour monoBehaviour, string apiKey)
    {
        Debugging = debugging;
        MonoBehaviour = monoBehaviour;
        ApiKey = apiKey;
    }

    public static event GeoAvailable OnGeoAvailable;
    public delegate void GeoAvailable();

    public static event GeoFailed OnGeoFailed;
    public delegate void GeoFailed();

    public void Refresh(double latitude, double longitude)
    {
        Reset();
        Latitude = latitude;
        Longitude = longitude;
        MonoBehaviour.StartCoroutine(GetGEO());
    }

    IEnumerator GetGEO()
    {
        if (Debugging)
        {
            Debug.Log("#LWI# Getting Location Info URL " + GeoUrl);
        }

        WWW www = new WWW(GenerateGeoUrl());
        yield return www;

        if (www.error == null && www.text != string.Empty)
        {
            GeoResponse = www.text;
            DeserializeGEO(GeoResponse);
        }
        else
        {
            if (Debugging)
            {
                Debug.LogWarning("#LWI# Something went wrong when trying to get the Location Info");
                Debug.LogWarning("#LWI# GetGeo Error: " + www.error);
            }

            if (OnGeoFailed != null)
            {
                OnGeoFailed();
            }
        }
    }

    string GenerateGeoUrl()
    {
        string url = GeoUrl;
        url = url.Replace("##LAT##", Latitude.ToString().Replace(",", "."));
        url = url.Replace("##LNG##", Longitude.ToString().Replace(",", "."));
        url = url.Replace("##APIKEY##", ApiKey);
        return url;
    }

    void DeserializeGEO(string jsonObj)
    {
        JSONNode jsonNode = JSON.Parse(jsonObj);

        if (jsonNode["status"].Value != "OK")
        {
            if (Debugging)
            {
                Debug.LogWarning("#LWI# Something went wrong when trying to get the Location Info");
                Debug.LogWarning("#LWI# GetGeo Error: " + GeoResponse);
            }

            if (OnGeoFailed != null)
            {
                OnGeoFailed();
            }

            return;
        }

        if (Debugging)
        {
            Debug.Log("#LWI# Successfully pulled Location Info");
        }

        JSONNode data = null;

        foreach (JSONNode node in jsonNode["results"].Childs)
        {
            foreach (JSONNode type in node["types"].AsArray)
            {
                if (type.Value == "street_address")
                {
                    data = node;
                }
            }
        }

        if (data == null)
        {
            data = jsonNode["results"][0];
        }

        FullAddress = data["formatted_address"];

        foreach (JSONNode node in data["address_components"].Childs)
        {
            foreach (JSONNode type in node["types"].AsArray)
            {
                switch (type.Value)
                {
                    case "country":
                        Country = node["long_name"];
                        CountryShort = node["short_name"];
                        break;
                    case "locality":
                        Locality = node["long_name"];
                        LocalityShort = node["short_name"];
                        break;
                    case "sublocality":
                        SubLocality = node["long_name"];
                        SubLocalityShort = node["short_name"];
                        break;
                    case "postal_code":
                        PostalCode = node["long_name"];
                        break;
                    case "route":
                        Street = node["long_name"];
                        StreetShort = node["short_name"];
                        break;
                    case "street_number":
                        StreetNumber = node["long_name"];
                        break;
                    case "administrative_area_level_1":
                        State = node["long_name"];
                        StateShort = node["short_name"];
                        break;
                }
            }
        }

        Available = true;

        if (Debugging)
        {
            Debug.Log("#LWI# Full Geo String For Custom Purpose: " + GeoResponse);
            Debug.Log("#LWI# Location Info is now available");
        }

        if (OnGeoAvailable != null)
        {
            OnGeoAvailable();
        }

        return;
    }

    void Reset()
    {
        Available = false;
        GeoResponse = string.Empty;
        FullAddress = string.Empty;
        Country = string.Empty;
        CountryShort = string.Empty;
        Locality = string.Empty;
        LocalityShort = string.Empty;
        SubLocality = string.Empty;
        SubLocalityShort = string.Empty;
        PostalCode = string.Empty;
        Street = string.Empty;
        StreetShort = string.Empty;
        State = string.Empty;
        StateShort = string.Empty;
    }

    //properties
    public bool Debugging
    {
        get
        {
            return debugging;
        }
        set
        {
            debugging = value;
        }
    }

    public MonoBehaviour MonoBehaviour
    {
        get
        {
            return monoBehaviour;
        }
        set
        {
            monoBehaviour = value;
        }
    }

    public string ApiKey
    {
        get
        {
            return apiKey;
        }
        set
        {
            apiKey = value;
        }
    }

    public string GeoUrl
    {
        get
        {
            return geoUrl;
        }
        set
        {
            geoUrl = value;
        }
    }
}

public class GeoProps
{
    private bool available;
    private string geoResponse;
    private double latitude;
    private double longitude;
    private string fullAddress;
    private string country;
    private string countryShort;
    private string locality;
    private string localityShort;
    private string subLocality;
    private string subLocalityShort;
    private string postalCode;
    private string street;
    private string streetShort;
    private string streetNumber;
    private string state;
    private string stateShort;

    //properties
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

    public string GeoResponse
    {
        get
        {
            return geoResponse;
        }
        set
        {
            geoResponse = value;
        }
    }

    public double Latitude
    {
        get
        {
            return latitude;
        }
        set
        {
            latitude = value;
        }
    }

    public double Longitude
    {
        get
        {
            return longitude;
        }
        set
        {
            longitude = value;
        }
    }

    public string FullAddress
    {
        get
        {
            return fullAddress;
        }
        set
        {
            fullAddress = value;
        }
    }

    public string Country
    {
        get
        {
            return country;
        }
        set
        {
            country = value;
        }
    }

    public string CountryShort
    {
        get
        {
            return countryShort;
        }
        set
        {
            countryShort = value;
        }
    }

    public string Locality
    {
        get
        {
            return locality;
        }
        set
        {
            locality = value;
        }
    }

    public string LocalityShort
    {
        get
        {
            return localityShort;
        }
        set
        {
            localityShort = value;
        }
    }

    public string SubLocality
    {
        get
        {
            return subLocality;
        }
        set
        {
            subLocality = value;
        }
    }

    public string SubLocalityShort
    {
        get
        {
            return subLocalityShort;
        }
        set
        {
            subLocalityShort = value;
        }
    }

    public string PostalCode
    {
        get
        {
            return postalCode;
        }
        set
        {
            postalCode = value;
        }
    }

    public string Street
    {
        get
        {
            return street;
        }
        set
        {
            street = value;
        }
    }

    public string StreetShort
    {
        get
        {
            return streetShort;
        }
        set
        {
            streetShort = value;
        }
    }

    public string StreetNumber
    {
        get
        {
            return streetNumber;
        }
        set
        {
            streetNumber = value;
        }
    }

    public string State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
        }
    }

    public string StateShort
    {
        get
        {
            return stateShort;
        }
        set
        {
            stateShort = value;
        }
    }
}
