using System.Collections.Generic;

public class Place {
    #region Members
    private string name;
    private string vicinity;
    private string address;
    private List<string> types = new List<string>();
    private double latitude;
    private double longitude;
    private float rating;
    private string iconUrl;
    private bool open;
    private int priceLevel;
    #endregion

    #region Properties
    /// <summary>
    /// Getter and Setter for the place name
    /// </summary>
    /// <value>The name.</value>
    public string Name {
        get { return name; }
        set { name = value; }
    }
    /// <summary>
    /// Getter and Setter for the places vicinity
    /// </summary>
    /// <value>The vicinity.</value>
    public string Vicinity {
        get { return vicinity; }
        set { vicinity = value; }
    }
    /// <summary>
    /// Getter for Vicinity
    /// </summary>
    /// <value>The address.</value>
    public string Address {
        get { return Vicinity; }
    }
    /// <summary>
    /// Getter and Setter for the place types
    /// </summary>
    /// <value>The types.</value>
    public List<string> Types {
        get { return types; }
        set { types = value; }
    }
    /// <summary>
    /// Getter and Setter for the place Latitude
    /// </summary>
    /// <value>The latitude.</value>
    public double Latitude {
        get { return latitude; }
        set { latitude = value; }
    }
    /// <summary>
    /// Getter and Setter for the place Longitude
    /// </summary>
    /// <value>The longitude.</value>
    public double Longitude {
        get { return longitude; }
        set { longitude = value; }
    }
    /// <summary>
    /// Getter and Setter for the place rating
    /// </summary>
    /// <value>The rating.</value>
    public float Rating {
        get { return rating; }
        set { rating = value; }
    }
    /// <summary>
    /// Getter and Setter for the place iconUrl
    /// </summary>
    /// <value>The icon URL.</value>
    public string IconUrl {
        get { return iconUrl; }
        set { iconUrl = value; }
    }
    /// <summary>
    /// Getter and Setter for the place state
    /// </summary>
    /// <value><c>true</c> if open; otherwise, <c>false</c>.</value>
    public bool Open {
        get { return open; }
        set { open = value; }
    }
    /// <summary>
    /// Getter and Setter for the place price leve
    /// </summary>
    /// <value>The price level.</value>
    public int PriceLevel {
        get { return priceLevel; }
        set { priceLevel = value; }
    }
    #endregion
}
