using SimpleJSON;
using UnityEngine;

/// <summary>
/// Main Component for /Locations/
/// Multiple Locations with different settings will cause errors!
/// </summary>
public class Location : MonoBehaviour {
    #region Editor Properties
    // Global Settings
    [SerializeField]
    [Header("Global Settings")]
    private bool debugging;
    [SerializeField]
    [Tooltip("Check the Readme file for info on setting up an API Key")]
    private string googleApiKey;
    [SerializeField]
    [Tooltip("Check the Readme file for info on setting up an API Key")]
    private string openWeatherMapApiKey;
    [SerializeField]
    [Tooltip("Check the Readme file for info about Ipinfo")]
    private string ipinfoToken;

    // Location Info Settings
    [Header("Loation Info Settings")]
    [SerializeField]
    [Tooltip("Check if Location/Geo Info should be found")]
    private bool getGeoInfo;
    [SerializeField]
    [Tooltip("Specify how long before the GPS Service should timeout if not initialized")]
    private float gpsTimeout = 10f;
    [SerializeField]
    [Tooltip("Only necessary if GetInfo is true")]
    private float gpsAccuracyInMeters = 10f;
    [SerializeField]
    [Tooltip("Only necessary if GetInfo is true")]
    private float gpsUpdateDistanceInMeters = 10f;
    [SerializeField]
    [Tooltip("Check if Nearby Places should be found")]
    private bool getNearbyPlaces;
    [SerializeField]
    [Tooltip("Only necessary if GetNearbyPlaces is true")]
    private int radius = 1000;
    [SerializeField]
    [Tooltip("Check if Elevation should be found")]
    private bool getElevation;

    // Weather Settings
    [Header("Weather Settings")]
    [SerializeField]
    [Tooltip("Check if Weahter should be found")]
    private bool getWeather;
    [SerializeField]
    [Tooltip("Weather Info Langauge")]
    private languages infoLanguage;
    [SerializeField]
    private units temperatureUnits;
    #endregion

    #region Members
    private Localize localize;
    private GeoInfo geoInfo;
    private NearbyPlaces nearbyPlaces;
    private Elevation elevation;
    private Weather weather;

    private string latitude = string.Empty;
    private string longitude = string.Empty;
    private units guiTemperatureUnits = units.Celsius;
    #endregion

    #region Enumerators
    public enum languages {
        English,
        Russian,
        Italian,
        Spanish,
        Ukrainian,
        German,
        Portuguese,
        Romanian,
        Polish,
        Finnish,
        Dutch,
        French,
        Bulgarian,
        Swedish,
        ChineseTraditional,
        ChineseSimplified,
        Turkish,
        Croatian,
        Catalan
    }
    public enum units {
        Fahrenheit,
        Celsius,
        Kelvin
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// Initialize all the different settings and Modules
    /// </summary>
    private void Start () {
        EventDispatcher.Add(EventName.StartGeoTrack, Refresh);
        //": If Geo ir Nearby Places or Elevation is true
        //": Check if the GoogleAPIKey is not empty
        if (GetGeoInfo || GetNearbyPlaces || GetElevation) {
            //": If Google Api Key is empty
            if (GoogleApiKey == string.Empty) {
                Debug.LogWarning("#LWI# Google Api Key have to be set in order to get Location, Nearby Places or Elevation!");
                return;
            }
        }
        //": Check if Get Weather is true
        //": Check if the OpenWeatherMap API Key is not empty
        if (GetWeather && OpenWeatherMapApiKey == string.Empty) {
            //": If OpenWeatherMap Api Key is empty
            Debug.LogWarning("#LWI# OpenWeaherMap Api Key have to be set in order to get Location, Nearby Places or Elevation!");
            return;
        }
        //": Localize.cs is the main module that ties all other modules together
        Localize = new Localize(Debugging, this, IpinfoToken, GpsTimeout, GetGeoInfo, GetNearbyPlaces, GetElevation, GetWeather, GpsAccuracyInMeters, GpsUpdateDistanceInMeters);
        //": GeoInfo.cs is the module that gets the Geographical Info of the users location
        GeoInfo = new GeoInfo(Debugging, this, GoogleApiKey);
        //": NearybPlaces.cs is the module that gets all Nearby Places to the users location
        NearbyPlaces = new NearbyPlaces(Debugging, this, GoogleApiKey, Radius);
        //": Elevation.cs is the module that gets the user elevation. Read http://en.wikipedia.org/wiki/Elevation for more info
        Elevation = new Elevation(Debugging, this, GoogleApiKey);
        Weather = new Weather(Debugging, this, OpenWeatherMapApiKey, LanguageToString(), TemperatureToString());
        //": Set all extension of the Location module to be sent throug the events of the module
        Localize.SetExtensions(GeoInfo, NearbyPlaces, Elevation, Weather);
    }

    /// <summary>
    /// Refresh Geo, Weather Info if the GPS Service is initialized
    /// OrElse resend the initialize message
    /// </summary>
    public void Refresh() {
        //": Check if the /Localize/ module is initialized
        if (Localize == null) {
            Debug.LogWarning("#LWI# Localize isn't initialized because of an Start Error");
            return;
        }
        //": If Geo ir Nearby Places or Elevation is true
        //": Check if the GoogleAPIKey is not empty
        if (GetGeoInfo || GetNearbyPlaces || GetElevation) {
            //": If Google Api Key is empty
            if (GoogleApiKey == string.Empty) {
                Debug.LogWarning("#LWI# Google Api Key have to be set in order to get the Weather!");
                return;
            }
        }
        //": Check if Get Weather is true
        //": Check if the OpenWeatherMap API Key is not empty
        if (GetWeather && OpenWeatherMapApiKey == string.Empty) {
            //": If OpenWeatherMap Api Key is empty
            Debug.LogWarning("#LWI# OpenWeatherMap Api Key have to be set in order to get Location, Nearby Places or Elevation!");
            return;
        }
        //": Start the fast reinitialize routine to save battery life
        Localize.Refresh();
    }

    /// <summary>
    /// All the Debugging GUI is set in this function
    /// </summary>
    void OnGUI() {
        //": Check if debugging is true
        if (Debugging) {
            //": Check if the /Localize/ module is initialized
            if (Localize == null) {
                return;
            }
            //": Check if at least one module is initialized
            if (GeoInfo == null && NearbyPlaces == null && Elevation == null && Weather == null) {
                return;
            }
            GUILayout.BeginVertical("Box");
            //": Functions that will refresh what location the user is in and update all the modules
            if (GUILayout.Button("Reload Everything From Current Position")) {
                Localize.Refresh();
            }
            GUILayout.BeginHorizontal();
            GUILayout.Label("Custom Latitude");
            Latitude = GUILayout.TextField(Latitude);
            GUILayout.Label("Custom Longitude");
            Longitude = GUILayout.TextField(Longitude);
            GUILayout.EndHorizontal();
            if (GUILayout.Button ("Reload Everything From Custom Lat and Lng")) {
                if (string.IsNullOrEmpty(Latitude)) {
                    Latitude = "0";
                }
                if (string.IsNullOrEmpty(Longitude)) {
                    Longitude = "0";
                }
                GeoInfo.Refresh(double.Parse(Latitude), double.Parse(Longitude));
                Weather.Refresh(double.Parse(Latitude), double.Parse(Longitude));
                NearbyPlaces.Refresh(double.Parse(Latitude), double.Parse(Longitude));
                Elevation.Refresh(double.Parse(Latitude), double.Parse(Longitude));
            }
            GUILayout.BeginHorizontal();
            if (GeoInfo != null)
            {
                GUILayout.BeginVertical("Box");
                GUILayout.Label("Available: " + GeoInfo.Available);
                if (GUILayout.Button("Reload GEO Info")) {
                    if (string.IsNullOrEmpty(Latitude)) {
                        Latitude = "0";
                    }
                    if (string.IsNullOrEmpty(Longitude)) {
                        Longitude = "0";
                    }
                    GeoInfo.Refresh(double.Parse(Latitude), double.Parse(Longitude));
                }
                //": Show the Geo Info if it is available
                if (GeoInfo.Available) {
                    GUILayout.Label("IP: " + Localize.Ip);
                    //": Print Coordinates
                    GUILayout.Label("Latitude: " + Localize.Latitude);
                    GUILayout.Label("Longitude: " + Localize.Longitude);

                    //": Print all different Address components we could find
                    GUILayout.Label("Full Address: " + GeoInfo.FullAddress);
                    GUILayout.Label("Country: " + GeoInfo.Country);
                    GUILayout.Label("Country Short: " + GeoInfo.CountryShort);
                    GUILayout.Label("Locality: " + GeoInfo.Locality);
                    GUILayout.Label("Locality Short: " + GeoInfo.LocalityShort);
                    GUILayout.Label("Sub-locality: " + GeoInfo.SubLocality);
                    GUILayout.Label("Sub-locality Short: " + GeoInfo.SubLocalityShort);
                    GUILayout.Label("State: " + GeoInfo.State);
                    GUILayout.Label("State Short: " + GeoInfo.StateShort);
                    GUILayout.Label("Postal Code: " + GeoInfo.PostalCode);

                    GUILayout.Label("Street: " + GeoInfo.Street);
                    GUILayout.Label("Street Short: " + GeoInfo.StreetShort);
                    GUILayout.Label("Street Number: " + GeoInfo.StreetNumber);
                }
                GUILayout.EndVertical();
            }
            if (Weather != null) {
                GUILayout.BeginVertical("Box");

                GUILayout.Label("Available: " + Weather.Available);

                GUILayout.Label("Choose Temperature Units | Default: Celsius | Chosen: " + GuiTemperatureUnits);

                GUILayout.BeginHorizontal();
                //": Buttons to choose Temperature Units
                if (GUILayout.Button("Fahrenheit(imperial)")) {
                    GuiTemperatureUnits = Location.units.Fahrenheit;
                }
                if (GUILayout.Button("Celsius(metric)")) {
                    GuiTemperatureUnits = Location.units.Celsius;
                }
                if (GUILayout.Button("Kelvin")) {
                    GuiTemperatureUnits = Location.units.Kelvin;
                }
                GUILayout.EndHorizontal();

                if (GUILayout.Button("Reload Weather")) {
                    if (string.IsNullOrEmpty(Latitude)) {
                        Latitude = "0";
                    }
                    if (string.IsNullOrEmpty(Longitude)) {
                        Longitude = "0";
                    }
                    Weather.Units = TemperatureToString(true);
                    Weather.Refresh(double.Parse(Latitude), double.Parse(Longitude));
                }

                if (Weather.Available) {
                    GUILayout.BeginHorizontal();
                    GUILayout.BeginVertical("Box");
                    GUILayout.Label("Country: " + Weather.Info.City.Country);
                    GUILayout.Label("City Name: " + Weather.Info.City.Name);
                    GUILayout.Label("City Latitude: " + Weather.Info.City.Coordinates.Latitude);
                    GUILayout.Label("City Longitude: " + Weather.Info.City.Coordinates.Longitude);
                    GUILayout.Label("Sunrise: " + Weather.Info.City.Sun.Rise);
                    GUILayout.Label("Sunset: " + Weather.Info.City.Sun.Set);
                    GUILayout.Label("Current Temperature: " + Weather.Info.Temperature.Current);
                    GUILayout.Label("Temperature Minimum: " + Weather.Info.Temperature.Min);
                    GUILayout.Label("Temperature Maximum: " + Weather.Info.Temperature.Max);
                    GUILayout.Label("Temperature Unit: " + Weather.Units);
                    GUILayout.EndVertical();
                    GUILayout.BeginVertical("Box");
                    GUILayout.Label("Humidity: " + Weather.Info.Humidity.Value + Weather.Info.Humidity.Unit);
                    GUILayout.Label("Pressure: " + Weather.Info.Pressure.Value + " " + Weather.Info.Pressure.Unit);
                    GUILayout.Label("Wind Speed: " + Weather.Info.Wind.Speed.Value + " Meters per second");
                    GUILayout.Label("Wind Speed Name: " + Weather.Info.Wind.Speed.Name);
                    GUILayout.Label("Wind Direction: " + Weather.Info.Wind.Direction.Value);
                    GUILayout.Label("Wind Direction Code: " + Weather.Info.Wind.Direction.Code);
                    GUILayout.Label("Wind Direction Name: " + Weather.Info.Wind.Direction.Name);
                    GUILayout.Label("Clouds: " + Weather.Info.Clouds.Value);
                    GUILayout.Label("Clouds Name: " + Weather.Info.Clouds.Name);
                    GUILayout.Label("Weather: " + Weather.Info.Weather.Value);
                    GUILayout.Label("Last Weather Update: " + Weather.Info.Lastupdate.Value);
                    GUILayout.EndVertical();
                    GUILayout.EndHorizontal();
                }
                GUILayout.EndVertical();
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }
    }

    /// <summary>
    /// Translates the language enum to a string for the M# API
    /// </summary>
    /// <returns>The to string.</returns>
    private string LanguageToString() {
        string lang = string.Empty;
        switch (InfoLanguage) {
        case languages.English:
            lang = "en";
            break;
        case languages.Russian:
            lang = "ru";
            break;
        case languages.Italian:
            lang = "it";
            break;
        case languages.Spanish:
            lang = "es";
            break;
        case languages.Ukrainian:
            lang = "uk";
            break;
        case languages.German:
            lang = "de";
            break;
        case languages.Portuguese:
            lang = "pt";
            break;
        case languages.Romanian:
            lang = "ro";
            break;
        case languages.Polish:
            lang = "pl";
            break;
        case languages.Finnish:
            lang = "fi";
            break;
        case languages.Dutch:
            lang = "nl";
            break;
        case languages.French:
            lang = "fr";
            break;
        case languages.Bulgarian:
            lang = "bg";
            break;
        case languages.Swedish:
            lang = "sv";
            break;
        case languages.ChineseTraditional:
            lang = "zh_tw";
            break;
        case languages.ChineseSimplified:
            lang = "zh";
            break;
        case languages.Turkish:
            lang = "tr";
            break;
        case languages.Croatian:
            lang = "hr";
            break;
        case languages.Catalan:
            lang = "ca";
            break;
        default:
            lang = "en";
            break;
        }
        return lang;
    }

    /// <summary>
    /// Translates the temperature enum to a string for the M# API
    /// </summary>
    /// <returns>The to string.</returns>
    private string TemperatureToString(bool gui = false) {
        string temp = string.Empty;
        if (gui) {
            switch (GuiTemperatureUnits) {
            case units.Fahrenheit:
                temp = "imperial";
                break;
            case units.Celsius:
                temp = "metric";
                break;
            case units.Kelvin:
                temp = "kelvin";
                break;
            default:
                temp = "metric";
                break;
            }
        } else {
            switch (TemperatureUnits) {
            case units.Fahrenheit:
                temp = "imperial";
                break;
            case units.Celsius:
                temp = "metric";
                break;
            case units.Kelvin:
                temp = "kelvin";
                break;
            default:
                temp = "metric";
                break;
            }
        }
        return temp;
    }
    #endregion

    #region Properties
    public bool Debugging {
        get { return debugging; }
        set { 
            debugging = value;
            //": If the module is initialized change it within that module
            if (Localize != null) {
                Localize.Debugging = value;
            }
        }
    }
    /// <summary>
    /// Getter and Setter for the GooglePlaces ApiKey
    /// </summary>
    /// <value>The google API key.</value>
    public string GoogleApiKey {
        get { return googleApiKey; }
        set {
            googleApiKey = value;
        }
    }
    /// <summary>
    /// Getter and Setter of the OpenWeatherMap ApiKey
    /// </summary>
    /// <value>The open weather map API key.</value>
    public string OpenWeatherMapApiKey {
        get { return openWeatherMapApiKey; }
        set {
            openWeatherMapApiKey = value;
        }
    }
    /// <summary>
    /// Getter and Setter of the Ipinfo Token
    /// </summary>
    /// <value>The IPINFO token.</value>
    public string IpinfoToken {
        get { return ipinfoToken; }
        set {
            ipinfoToken = value;
        }
    }
    /// <summary>
    /// Gets or sets the GPS timeout.
    /// </summary>
    /// <value>The GPS timeout.</value>
    public float GpsTimeout {
        get { return gpsTimeout; }
        set {
            gpsTimeout = value;
            //": If the module is initialized change it within that module
            if (Localize != null) {
                Localize.Timeout = value;
            }
        }
    }
    /// <summary>
    /// Getter and Setter for the Geo Info rq
    /// </summary>
    /// <value><c>true</c> if get geo info; otherwise, <c>false</c>.</value>
    public bool GetGeoInfo {
        get { return getGeoInfo; }
        set {
            getGeoInfo = value;
            //": If the module is initialized change it within that module
            if (Localize != null) {
                Localize.GetGeoInfo = value;
            }
        }
    }
    /// <summary>
    /// Gets or sets the GPS accuracy in meters.
    /// </summary>
    /// <value>The GPS accuracy in meters.</value>
    public float GpsAccuracyInMeters {
        get { return gpsAccuracyInMeters; }
        set {
            gpsAccuracyInMeters = value;
            //": If the module is initialized change it within that module
            if (Localize != null) {
                Localize.GpsAccuracyInMeters = value;
            }
        }
    }
    /// <summary>
    /// Gets or sets the GPS update distance in meters.
    /// </summary>
    /// <value>The GPS update distance in meters.</value>
    public float GpsUpdateDistanceInMeters {
        get { return gpsUpdateDistanceInMeters; }
        set {
            gpsUpdateDistanceInMeters = value;
            //": If the module is initialized change it within that module
            if (Localize != null) {
                Localize.GpsUpdateDistanceInMeters = value;
            }
        }
    }
    /// <summary>
    /// Getter and Setter for the Nearby Places Request
    /// </summary>
    /// <value><c>true</c> if get nearby places; otherwise, <c>false</c>.</value>
    public bool GetNearbyPlaces {
        get { return getNearbyPlaces; }
        set {
            getNearbyPlaces = value;
            //": If the module is initialized change it within that module
            if (Localize != null) {
                Localize.GetPlaces = value;
            }
        }
    }
    /// <summary>
    /// Getter and Setter for the Nearby Places Search Radius
    /// </summary>
    /// <value>The radius.</value>
    public int Radius {
        get { return radius; }
        set {
            radius = value;
            //": If the module is initialized change it within that module
            if (NearbyPlaces != null) {
                NearbyPlaces.Radius = value;
            }
        }
    }
    /// <summary>
    /// Getter and Setter for the Elevation Request
    /// </summary>
    /// <value><c>true</c> if get elevation; otherwise, <c>false</c>.</value>
    public bool GetElevation {
        get { return getElevation; }
        set {
            getElevation = value;
            //": If the module is initialized change it within that module
            if (Localize != null) {
                Localize.GetElevation = value;
            }
        }
    }
    /// <summary>
    /// Getter and Setter for the Weather Request
    /// </summary>
    /// <value><c>true</c> if get weather; otherwise, <c>false</c>.</value>
    public bool GetWeather {
        get { return getWeather; }
        set {
            getWeather = value;
            //": If the module is initialized change it within that module
            if (Localize != null) {
                Localize.GetWeather = value;
            }
        }
    }
    /// <summary>
    /// Getter and Setter for the Weather Language
    /// </summary>
    /// <value>The info language.</value>
    public languages InfoLanguage { 
        get { return infoLanguage; }
        set { 
            infoLanguage = value;
            //": If the module is initialized change it within that module
            if (Weather != null) {
                Weather.Language = LanguageToString();
            }
        }
    }
    /// <summary>
    /// Getter and Setter for the Temperature Units
    /// </summary>
    /// <value>The temperature units.</value>
    public units TemperatureUnits {
        get { return temperatureUnits; }
        set {
            temperatureUnits = value;
            //": If the module is initialized change it within that module
            if (Weather != null) {
                Weather.Units = TemperatureToString();
            }
        }
    }
    /// <summary>
    /// Getter and Setter for the Localize Module
    /// </summary>
    /// <value>The localize.</value>
    public Localize Localize {
        get { return localize; }
        set { localize = value; }
    }
    /// <summary>
    /// Getter and Setter for the GeoInfo Module
    /// </summary>
    /// <value>The geo info.</value>
    public GeoInfo GeoInfo {
        get { return geoInfo; }
        set { geoInfo = value; }
    }
    /// <summary>
    /// Getter and Setter of the NearbyPlaces Module
    /// </summary>
    /// <value>The nearby places.</value>
    public NearbyPlaces NearbyPlaces {
        get { return nearbyPlaces; }
        set { nearbyPlaces = value; }
    }
    /// <summary>
    /// Getter and Setter of the Elevation Module
    /// </summary>
    /// <value>The elevation.</value>
    public Elevation Elevation {
        get { return elevation; }
        set { elevation = value; }
    }
    /// <summary>
    /// Getter and Setter of the Weather Module
    /// </summary>
    /// <value>The weather.</value>
    public Weather Weather {
        get { return weather; }
        set { weather = value; }
    }
    /// <summary>
    /// Getter and Setter of the Custom Latitude
    /// </summary>
    /// <value>The latitude.</value>
    public string Latitude {
        get { return latitude; }
        set { latitude = value; }
    }
    /// <summary>
    /// Getter and Setter of the Custom Longitude
    /// </summary>
    /// <value>The longitude.</value>
    public string Longitude {
        get { return longitude; }
        set { longitude = value; }
    }
    /// <summary>
    /// Getter and Setter of the Temperature GUI units
    /// </summary>
    /// <value>The GUI temperature units.</value>
    public units GuiTemperatureUnits {
        get { return guiTemperatureUnits; }
        set { guiTemperatureUnits = value; }
    }
    #endregion
}
