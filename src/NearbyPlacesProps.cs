using System.Collections.Generic;
using UnityEngine;

public class NearbyPlacesProps {
    #region Members
    private bool available;
    private double latitude;
    private double longitude;
    private string placesResponse;
    private List<Place> places = new List<Place>();
    #endregion

    #region Properties
    /// <summary>
    /// Getter and Setter for the availibity of the nearby places request
    /// </summary>
    /// <value><c>true</c> if available; otherwise, <c>false</c>.</value>
    public bool Available {
        get { return available; }
        set { available = value; }
    }
    /// <summary>
    /// Getter and Setter for the Lat that the Places was requested
    /// </summary>
    /// <value>The latitude.</value>
    public double Latitude {
        get { return latitude; }
        set { latitude = value; }
    }
    /// <summary>
    /// Getter and Setter for the Lng that the places where requested
    /// </summary>
    /// <value>The longitude.</value>
    public double Longitude {
        get { return longitude; }
        set { longitude = value; }
    }
    /// <summary>
    /// Getter and Setter for the Server responsible for the nearby places
    /// </summary>
    /// <value>The places response.</value>
    public string PlacesResponse {
        get { return placesResponse; }
        set { placesResponse = value; }
    }
    /// <summary>
    /// Getter and Volatile setter for the places from the request
    /// </summary>
    /// <value>The places.</value>
    public List<Place> Places {
        get { return places; }
        set { places = value; }

    }
    #endregion
}
