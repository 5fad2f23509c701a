using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SimpleJSON;

public class Localize
{
    private bool debugging;
    private MonoBehaviour monoBehaviour;
    private string token;

    private bool getGeoInfo;
    private bool getPlaces;
    private bool getElevation;
    private bool getWeather;

    private string ip;
    private double latitude;
    private double longitude;
    private bool available;

    private LocationService locationService;
    private LocationInfo locationInfo;
    private float timeout = 10.0f;
    private GeoInfo geoInfo;
    private NearbyPlaces nearbyPlaces;
    private Elevation elevation;
    private Weather weather;

    private float gpsAccuracyInMeters;
    private float gpsUpdateDistanceInMeters;

    /// <summary>
    /// The url for the IPInfo API in the format:
    /// http://ipinfo.io/geo?token=##TOKEN##
    /// </summary>
    private string ipUrl = "http://ipinfo.io/geo?token=##TOKEN##";

    public Localize(bool debugging, MonoBehaviour monoBehaviour, string token, float timeout,
        bool getGeoInfo, bool getPlaces, bool getElevation, bool getWeather, float gpsAccuracyInMeters, float gpsUpdateDistanceInMeters)
    {
        Debugging = debugging;
        MonoBehaviour = monoBehaviour;
        Token = token;
        Timeout = timeout;
        GetGeoInfo = getGeoInfo;
        GetPlaces = getPlaces;
        GetElevation = getElevation;
        GetWeather = getWeather;
        GpsAccuracyInMeters = gpsAccuracyInMeters;
        GpsUpdateDistanceInMeters = gpsUpdateDistanceInMeters;
    }

    //Extensions
    public void SetExtensions(GeoInfo geoInfo, NearbyPlaces nearbyPlaces, Elevation elevation, Weather weather)
    {
        GeoInfo = geoInfo;
        NearbyPlaces = nearbyPlaces;
        Elevation = elevation;
        Weather = weather;
        Refresh();
    }

    //Refresh Settings
    public void Refresh()
    {
        Available = false;
        MonoBehaviour.StartCoroutine(StartGPS());
    }

    public void Refresh(double latitude, double longitude)
    {
        if (GetGeoInfo)
        {
            GeoInfo.Available = false;
            GeoInfo.Refresh(latitude, longitude);
        }

        if (GetPlaces)
        {
            NearbyPlaces.Available = false;
            NearbyPlaces.Refresh(latitude, longitude);
        }

        if (GetElevation)
        {
            Elevation.Available = false;
            Elevation.Refresh(latitude, longitude);
        }

        if (GetWeather)
        {
            Weather.Available = false;
            Weather.Refresh(latitude, longitude);
        }
    }

    //Get Data
    IEnumerator StartGPS()
    {
        if (Debugging)
        {
            Debug.Log("#LWI# Getting info from GPS Service");
        }

        LocationService = Input.location;
        if (!LocationService.isEnabledByUser)
        {
            if (Debugging)
            {
                Debug.Log("#LWI# GPS is disabled by the user");
            }

            MonoBehaviour.StartCoroutine(StartIP());
            yield break;
        }

        if (Debugging)
        {
            Debug.Log("#LWI# Initializing GPS Service");
        }

        LocationService.Start();
        float maxWait = Timeout;

        while (maxWait > 0 && LocationService.status == LocationServiceStatus.Initializing)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }

        if (LocationService.status == LocationServiceStatus.Failed || LocationService.status == LocationServiceStatus.Initializing || LocationService.status == LocationServiceStatus.Stopped)
        {
            if (Debugging)
            {
                Debug.Log("#LWI# GPS Service couldn't start");
            }

            LocationService.Stop();
            MonoBehaviour.StartCoroutine(StartIP());
            yield break;
        }

        locationInfo = LocationService.lastData;

        Latitude = locationInfo.latitude;
        Longitude = locationInfo.longitude;

        if (Latitude != 0 && Longitude != 0)
        {
            if (GetGeoInfo)
            {
                GeoInfo.Refresh(Latitude, Longitude);
            }

            if (GetPlaces)
            {
                NearbyPlaces.Refresh(Latitude, Longitude);
            }

            if (GetElevation)
            {
                Elevation.Refresh(Latitude, Longitude);
            }

            if (GetWeather)
            {
                Weather.Refresh(Latitude, Longitude);
            }

            LocationService.Stop();
        }
    }

    IEnumerator StartIP()
    {
        if (Debugging)
        {
            Debug.Log("#LWI# Getting IP url " + IpUrl);
        }

        WWW www = new WWW(GenerateIpUrl());
        yield return www;

        if (www.error == null && www.text != string.Empty)
        {
            JSONNode iploc = JSON.Parse(www.text);

            Ip = iploc["ip"];

            if (iploc["loc"] == null)
            {
                if (Debugging)
                {
                    Debug.Log("#LWI# Ipinfo wans't able to get Latitude and Longitude from current IP");
                }

                yield break;
            }
            
            string[] latlng = iploc["loc"].Value.Split(',');
            Latitude = double.Parse(latlng[0], CultureInfo.InvariantCulture);
            Longitude = double.Parse(latlng[1], CultureInfo.InvariantCulture);

            if (Debugging)
            {
                Debug.Log("#LWI# IP: " + Ip);
            }

            if (GetGeoInfo)
            {
                GeoInfo.Refresh(Latitude, Longitude);
            }

            if (GetPlaces)
            {
                NearbyPlaces.Refresh(Latitude, Longitude);
            }

            if (GetElevation)
            {
                Elevation.Refresh(Latitude, Longitude);
            }

            if (GetWeather)
            {
                Weather.Refresh(Latitude, Longitude);
            }
        }
    }

    string GenerateIpUrl()
    {
        string url = IpUrl;
        url = url.Replace("##TOKEN##", Token);
        return url;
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

    public string Token
    {
        get
        {
            return token;
        }
        set
        {
            token = value;
        }
    }

    public float Timeout
    {
        get
        {
            return timeout;
        }
        set
        {
            timeout = value;
        }
    }

    public bool GetGeoInfo
    {
        get
        {
            return getGeoInfo;
        }
        set
        {
            getGeoInfo = value;
        }
    }

    public bool GetPlaces
    {
        get
        {
            return getPlaces;
        }
        set
        {
            getPlaces = value;
        }
    }

    public bool GetElevation
    {
        get
        {
            return getElevation;
        }
        set
        {
            getElevation = value;
        }
    }

    public bool GetWeather
    {
        get
        {
            return getWeather;
        }
        set
        {
            getWeather = value;
        }
    }

    public string Ip
    {
        get
        {
            return ip;
        }
        set
        {
            ip = value;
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

    public LocationService LocationService
    {
        get
        {
            return locationService;
        }
        private set
        {
            locationService = value;
        }
    }

    public LocationInfo LocationInfo
    {
        get
        {
            return locationInfo;
        }
        private set
        {
            locationInfo = value;
        }
    }

    public string IpUrl
    {
        get
        {
            return ipUrl;
        }
        set
        {
            ipUrl = value;
        }
    }

    public GeoInfo GeoInfo
    {
        get
        {
            return geoInfo;
        }
        set
        {
            geoInfo = value;
        }
    }

    public NearbyPlaces NearbyPlaces
    {
        get
        {
            return nearbyPlaces;
        }
        set
        {
            nearbyPlaces = value;
        }
    }

    public Elevation Elevation
    {
        get
        {
            return elevation;
        }
        set
        {
            elevation = value;
        }
    }

    public Weather Weather
    {
        get
        {
            return weather;
        }
        set
        {
            weather = value;
        }
    }

    public float GpsAccuracyInMeters
    {
        get
        {
            return gpsAccuracyInMeters;
        }
        set
        {
            gpsAccuracyInMeters = value;
        }
    }

    public float GpsUpdateDistanceInMeters
    {
        get
        {
            return gpsUpdateDistanceInMeters;
        }
        set
        {
            gpsUpdateDistanceInMeters = value;
        }
    }
}
