/*
 * Holds string constants that identify pages, modals and cube views, so code can name a page
 * without repeating the literal. As const fields, their values are copied into every place that
 * uses them, so changing one means recompiling those callers.
 */
using UnityEngine;

public class PageType {  

	public const string TARGETS_LIST_PAGE = "Page_TargetList";
	public const string TARGET_INFO_PAGE = "Page_NewEditTarget";
	public const string STATISTIC_INFO_PAGE = "Page_StatisticInfo";
	/// <summary>
	/// The two cube entries use spaced names, unlike the Page_ or Modal_ prefix of the others.
	/// </summary>
	public const string CUBE_STATISTIC = "Cube Statistic";
	public const string CUBE_TARGETS = "Cube Targets";
	public const string STATISTIC_LIST_PAGE = "Page_Statistic";
	public const string MARKET_PAGE = "Page_RightMarket";
	public const string MARKET_ITEM_INFO_PAGE = "Page_MarketItemInfo";
	public const string TARGET_QUESTIONS_HISTORY = "Page_3D_History";
	public const string TARGET_3D_HELPER = "Page_3D_TargetHelpers";
	public const string STATISTIC_3D_HELPER = "Page_3D_StatisticHelpers";
	public const string FRIEND_MESSAGES = "Page_3D_FriendMessages";
	public const string AVATAR_EDITOR = "Modal_EditAvatar";
	public const string DIALOG = "Page_Dialog";
	public const string FACE = "Page_3D_Face";
	public const string FRIEND_INFO = "Page_FriendInfo";
	public const string FIND_FRIEND = "Page_FindFriend";
	public const string FIND_TOWN = "Page_FindTown";
	public const string SETUP = "Page_Setup";
	public const string CABINET = "Page_Cabinet";
	public const string CUBE = "Page_3D_Cube";
	public const string LOGIN = "Page_3D_Login";
	public const string GROUPS = "Page_3D_Groups";
	public const string USERS = "Page_3D_Users";


}
