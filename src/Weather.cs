using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class Weather : WeatherProps {
    #region Members
    private bool debugging;
    private MonoBehaviour monoBehaviour;
    private string apiKey;
    private string language;
    private string units;
    #endregion

    #region Const
    private string weatherUrl = "http://api.openweathermap.org/data/2.5/weather?lat=##LAT##&lon=##LNG##&mode=xml&lang=##LANGUAGE##&units=##UNITS##&appid=##APIKEY##";
    #endregion

    #region Events
    public delegate void WeatherAvailable();
    public static event WeatherAvailable OnWeatherAvailable;
    public delegate void WeatherFailed();
    public static event WeatherFailed OnWeatherFailed;
    #endregion

    #region Constructor
    public Weather(bool debugging, MonoBehaviour monoBehaviour, string apiKey, string language, string units) {
        Debugging = debugging;
        MonoBehaviour = monoBehaviour;
        ApiKey = apiKey;
        Language = language;
        Units = units;
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Refresh the Weather from a certain Lat and Lng
    /// </summary>
    /// <param name="latitude">Latitude of the weather request</param>
    /// <param name="longitude">Longitude of the weather request</param>
    public void Refresh(double latitude, double longitude) {
        Reset();
        Latitude = latitude;
        Longitude = longitude;
        MonoBehaviour.StartCoroutine(GetWeatherData());
    }
    #endregion

    #region Private Functions
    private IEnumerator GetWeatherData() {
        WWW www = new WWW (GetWeatherUrl ());
        yield return www;
        if (www.error == null && www.text != string.Empty) {
            XmlSerializer serializer = new XmlSerializer(typeof(WeatherInfo.Info));
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (TextReader reader = new StringReader(www.text)) {
                using (XmlReader xmlReader = XmlReader.Create(reader, settings)) {
                    Info = (WeatherInfo.Info)serializer.Deserialize(xmlReader);
                }
            }
            Available = true;
            if (Debugging) {
                Debug.Log("#LWI# The Weather Info is now available");
            }
            if (OnWeatherAvailable != null) {
                OnWeatherAvailable();
            }
        }
        else {
            if (Debugging) {
                Debug.Log("#LWI# Something went wrong when trying to get the Weather Info");
                Debug.Log("#LWI# GetWeatherData Error: " + www.error);
            }
            if (OnWeatherFailed != null) {
                OnWeatherFailed();
            }
        }
    }

    private string GetWeatherUrl()
    {
        string weatherUrl = WeatherUrl;
        weatherUrl = weatherUrl.Replace("##LAT##", Latitude.ToString(CultureInfo.InvariantCulture));
        weatherUrl = weatherUrl.Replace("##LNG##", Longitude.ToString(CultureInfo.InvariantCulture));
        weatherUrl = weatherUrl.Replace("##LANGUAGE##", Language);
        weatherUrl = weatherUrl.Replace("##UNITS##", Units);
        weatherUrl = weatherUrl.Replace("##APIKEY##", ApiKey);
        return weatherUrl;
    }
    private void Reset() {
        Available = false;
        Info = null;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Vol Setter and Getter for the debugging member
    /// </summary>
    /// <value><c>true</c> if debugging; otherwise, <c>false</c>.</value>
    public bool Debugging {
        get { return debugging; }
        set { debugging = value; }
    }
    /// <summary>
    /// Vol Setter and Getter for MonoBehaviour Member
    /// </summary>
    /// <value>The mono behaviour.</value>
    public MonoBehaviour MonoBehaviour {
        get { return monoBehaviour; }
        set { monoBehaviour = value; }
    }
    /// <summary>
    /// Vol Setter and Getter for the OpenWeatherMap Api Key
    /// </summary>
    /// <value>The API key.</value>
    public string ApiKey {
        get { return apiKey; }
        set { apiKey = value; }
    }
    /// <summary>
    /// Vol Setter and Getter for the Language paramater of the Weather API
    /// </summary>
    /// <value>The language.</value>
    public string Language {
        get { return language; }
        set { language = value; }
    }
    /// <summary>
    /// Vol Setter and Getter for the Units paramater of the Weather API
    /// </summary>
    /// <value>The units.</value>
    public string Units {
        get { return units; }
        set { units = value; }
    }
    /// <summary>
    /// Getter and Setter for the Weather URL
    /// </summary>
    /// <value>The weather URL.</value>
    public string WeatherUrl {
        get { return weatherUrl; }
        set { weatherUrl = value; }
    }
    #endregion
}
