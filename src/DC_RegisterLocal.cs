/// <summary>
/// Registration payload that Login.RegisterLocal serializes to JSON. sex defaults to 1, and each
/// optional text field defaults to an empty string rather than null.
/// </summary>
public class DC_RegisterLocal
{
    public string provider;
    public string userId;
    public string password;
    public int sex = 1;
    public string bithday = string.Empty;
    public string fullName = string.Empty;
    public string email = string.Empty;
    public string homeTown = string.Empty;
    public string country = string.Empty;
    public string city = string.Empty;
}
