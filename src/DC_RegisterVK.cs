/// <summary>
/// Registration payload that Login.RegisterVK serializes and sends: provider, user id and access
/// token.
/// </summary>
public class DC_RegisterVK
{
    public string provider;
    public string userId;
    public string accessToken;
}
