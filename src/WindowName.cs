/// <summary>
/// Static window-name strings; as public static fields that are not readonly, they can be
/// reassigned at runtime.
/// </summary>
public class WindowName
{
	public static string MODAL_BUY = "Modal_MarketBuy";
	public static string MODAL_MESSAGE = "Modal_Message";
	public static string MODAL_LOGIN = "Modal_Login";
	public static string PAGE_3D_PRIVACY_POLICY = "Page_3D_PrivacyPolicy";
	public static string PAGE_FRIEND_INFO = "Page_FriendInfo";
	public static string PAGE_3D_FRIEND_MESSAGES = "Page_3D_FriendMessages";
	public static string PAGE_STATISTIC = "Page_Statistic";
	public static string PAGE_TARGET_LIST = "Page_TargetList";
}
