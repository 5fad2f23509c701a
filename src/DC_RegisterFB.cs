/// <summary>
/// Data holder for a provider, a user id and an access token.
/// </summary>
public class DC_RegisterFB
{
    public string provider;
    public string userId;
    public string accessToken;
}
