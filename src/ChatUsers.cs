/// <summary>
/// Presence of a roster contact (DC_UserRoster.statusID), as Chat reads it: 1 online, 0 offline.
/// </summary>
public static class ChatUsers
{
	public const int USER_OFFLINE = 0;
	public const int USER_ONLINE = 1;
}
