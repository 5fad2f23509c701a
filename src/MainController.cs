/*
 * Drives every screen change from static methods that broadcast a fixed sequence of hide and show
 * events through EventDispatcher instead of touching views, with one direct cube lookup as the
 * exception. Two static fields carry navigation state between calls: current_action holds the
 * method that rebuilds the screen now shown, and current_window holds that screen's name, which
 * the 2D/3D mode toggles branch on. Screens with a back button pass the old current_action to
 * ButtonBackShow before replacing it, so back returns to the previous screen. Login, release
 * versions and friend searches go out as hand-built JSON, either through the request queue or the
 * Request event.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Every member is static, so navigation state is shared by all callers and an instance carries
/// nothing.
/// </summary>
public class MainController
{
	/// <summary>
	/// Holds the show method of the current screen and starts null, which Show_Cube treats as first
	/// entry. Each method that offers a back button sends the previous value before overwriting it.
	/// For example, Show_FriendInfo opened from Show_CubeFindFriends hands Show_CubeFindFriends to
	/// the back button.
	/// </summary>
	public static System.Action current_action;

	public MainController()
	{
	}

	/// <summary>
	/// Starts at the login page. SetWindow3DMode and SetWindow2DMode compare it against exact
	/// strings, so a renamed page must change in both places. Methods that never assign it leave
	/// the previous name in force.
	/// </summary>
	public static string current_window = "Page_3D_Login";

	/// <summary>
	/// Created once, on the class's first use, and shared by every caller, as is stat_controller.
	/// </summary>
	public static DialogController dialog_controller = new DialogController();

	public static StatisticController stat_controller = new StatisticController();

	public static void SendTypingNotification()
	{
	}

	/// <summary>
	/// The title is restored only while current_action is still null, meaning no show method has
	/// yet run. The cube is reached by a direct scene lookup, so a CubeInterface must exist or the
	/// call throws NullReferenceException. The 2D window is hidden last.
	/// </summary>
	public static void Show_Cube()
	{
		if (current_action == null)
		{
			EventDispatcher.SendEvent(EventName.Page3DTitleRestore, new object[0]);
		}
		current_action = new System.Action(Show_Cube);
		EventDispatcher.SendEvent(EventName.CubeShow, new object[0]);
		UnityEngine.Object.FindObjectOfType<CubeInterface>().Show();
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
	}

	/// <summary>
	/// Root screen: it hides the back button instead of giving it a target. Each kind of view gets
	/// its hide before its show, so the cube page and the main-menu face are built on a cleared
	/// state.
	/// </summary>
	public static void Show_MainCube()
	{
		EventDispatcher.SendEvent(EventName.ButtonBackHide, new object[0]);
		current_action = new System.Action(Show_MainCube);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DShow, new object[] { "Page_3D_Cube", 0.1f });
		EventDispatcher.SendEvent(EventName.CubeShow, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceShow, new object[] { "Cube MainMenu", 0.5f });
		current_window = "Page_3D_Cube";
	}

	/// <summary>
	/// Sets current_window to null, so neither mode toggle matches while the search results are up.
	/// CISixFriends.data is read at call time as the third payload item, so it must be filled
	/// before this runs.
	/// </summary>
	public static void Show_CubeFindFriends()
	{
		EventDispatcher.SendEvent(EventName.ButtonBackShow, new object[] { current_action });
		current_action = new System.Action(Show_CubeFindFriends);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, new object[] { "Результат поиска" });
		EventDispatcher.SendEvent(EventName.CubeShow, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceShow, new object[] { "Cube Six Friends", 0.5f, CISixFriends.data });
		current_window = null;
	}

	/// <summary>
	/// Root screen like Show_MainCube: the back button is hidden, the cube goes away and only the
	/// 3D messages page is shown.
	/// </summary>
	public static void Show_FriendMessages()
	{
		EventDispatcher.SendEvent(EventName.ButtonBackHide, new object[0]);
		current_action = new System.Action(Show_FriendMessages);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, new object[] { "Сообщения" });
		EventDispatcher.SendEvent(EventName.Window3DShow, new object[] { "Page_3D_FriendMessages", 0.1f });
		current_window = "Page_3D_FriendMessages";
	}

	/// <summary>
	/// The back target is captured first. Then the cube, the 3D window and the title are removed,
	/// and a flat 2D page is shown with 0 as its second payload item. Show_Setup and Show_Cabinet
	/// repeat this sequence for their own pages.
	/// </summary>
	public static void Show_FriendInfo()
	{
		EventDispatcher.SendEvent(EventName.ButtonBackShow, new object[] { current_action });
		current_action = new System.Action(Show_FriendInfo);
		EventDispatcher.SendEvent(EventName.CubeHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Page3DTitleHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowShow, new object[] { "Page_FriendInfo", 0 });
		current_window = "Page_FriendInfo";
	}

	/// <summary>
	/// Sends no back button event, leaving the button as the previous screen left it, yet still
	/// records itself in current_action.
	/// </summary>
	public static void Show_FindFriend()
	{
		current_action = new System.Action(Show_FindFriend);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, new object[] { "Поиск друзей" });
		EventDispatcher.SendEvent(EventName.WindowShow, new object[] { "Page_FindFriend", 0.1f });
		current_window = "Page_FindFriend";
	}

	public static void Show_Setup()
	{
		EventDispatcher.SendEvent(EventName.ButtonBackShow, new object[] { current_action });
		current_action = new System.Action(Show_Setup);
		EventDispatcher.SendEvent(EventName.CubeHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Page3DTitleHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowShow, new object[] { "Page_Setup", 0 });
		current_window = "Page_Setup";
	}

	public static void Show_Cabinet()
	{
		EventDispatcher.SendEvent(EventName.ButtonBackShow, new object[] { current_action });
		current_action = new System.Action(Show_Cabinet);
		EventDispatcher.SendEvent(EventName.CubeHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Page3DTitleHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowShow, new object[] { "Page_Cabinet", 0 });
		current_window = "Page_Cabinet";
	}

	/// <summary>
	/// Swaps only the 2D window. Cube, 3D page and title stay as they were, so the town search sits
	/// over whatever was on screen.
	/// </summary>
	public static void Show_FindTown()
	{
		EventDispatcher.SendEvent(EventName.ButtonBackShow, new object[] { current_action });
		current_action = new System.Action(Show_FindTown);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowShow, new object[] { "Page_FindTown", 0.1f });
		current_window = "Page_FindTown";
	}

	/// <summary>
	/// Shows both a cube face and a 3D page, each with 0.5f as second payload. Show_CubeUsers
	/// follows the same sequence with the users face and page.
	/// </summary>
	public static void Show_CubeGroups()
	{
		EventDispatcher.SendEvent(EventName.ButtonBackShow, new object[] { current_action });
		current_action = new System.Action(Show_CubeGroups);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeShow, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceShow, new object[] { "Cube Groups", 0.5f });
		EventDispatcher.SendEvent(EventName.Window3DShow, new object[] { "Page_3D_Groups", 0.5f });
		current_window = "Page_3D_Groups";
	}

	public static void Show_CubeUsers()
	{
		EventDispatcher.SendEvent(EventName.ButtonBackShow, new object[] { current_action });
		current_action = new System.Action(Show_CubeUsers);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeShow, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceShow, new object[] { "Cube Users", 0.5f });
		EventDispatcher.SendEvent(EventName.Window3DShow, new object[] { "Page_3D_Users", 0.5f });
		current_window = "Page_3D_Users";
	}

	/// <summary>
	/// Raises the loading indicator before starting the image browse; nothing in this method hides
	/// it again.
	/// </summary>
	public static void ShowAvatarEditor()
	{
		EventDispatcher.SendEvent(EventName.LoadingShow, new object[0]);
		FileSaver.BrowseImage();
	}

	public static void SendVersionsToServer()
	{
		// Both values are inserted as-is, so the JSON stays valid only if neither contains a quote
		// or backslash. For example, revFrom "12" and revTo "13" give {"oldRelease": "12",
		// "newRelease":"13"}.
		string json = "{\"oldRelease\": \"" + LauncherConnector.instance.revFrom + "\", \"newRelease\":\"" + LauncherConnector.instance.revTo + "\"}";
		QueueServerRequestData request = new QueueServerRequestData();
		request.queueAgent = Agent.JAVA;
		request.queueMethod = Method.UPDATE_RELEASE;
		// The JSON travels in queueKey only after encoding, while queueAgent and queueMethod name
		// the target.
		request.queueKey = Caltevex.Lib.EncodeJsonString(json);
		request.timeout = 1f;
		MainModel.instance.AddQueueRequest(request);
	}

	/// <summary>
	/// Routes the image by the active chat system dialog: while its command is "feedback" the image
	/// is sent as feedback. Otherwise it becomes the current loaded avatar and the avatar-edit
	/// modal opens.
	/// </summary>
	public static void OnImageBytesCreated(CustomImage image)
	{
		if (Chat.current_system_dialog != null && Chat.current_system_dialog.command == "feedback")
		{
			MainModel.instance.SendFeedback(image);
		}
		else
		{
			MainModel.current_loaded_avatar = image;
			EventDispatcher.SendEvent(EventName.WindowModalShow, new object[] { "Modal_EditAvatar", 0, "\nf" });
		}
	}

	/// <summary>
	/// Opens the info page only when no UIPage_FriendInfo is in the scene, otherwise reuses the
	/// open one. Two separate one-item lists are built: the static listUsers for the page and users
	/// for the event payload. current_action is left untouched, so the back target stays as before.
	/// </summary>
	public static void GoToFriendInfo(DC_User friend)
	{
		RomanStaticInfo.ErrorLog("GotoFriendInfo");
		if (UnityEngine.Object.FindObjectOfType<UIPage_FriendInfo>() == null)
		{
			EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
			EventDispatcher.SendEvent(EventName.WindowShow, new object[] { "Page_FriendInfo", 0.5f });
		}
		List<DC_User> users = new List<DC_User>();
		users.Add(friend);
		UIPage_FriendInfo.listUsers = new List<DC_User>();
		UIPage_FriendInfo.listUsers.Add(friend);
		current_window = "Page_FriendInfo";
		EventDispatcher.SendEvent(EventName.FriendInfoListUsers, new object[] { users });
	}

	/// <summary>
	/// Clears cube, cube face, both windows and face, then turns the splitter on at index 3.
	/// </summary>
	public static void ShowMarket()
	{
		EventDispatcher.SendEvent(EventName.CubeHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.SplitterSetIndex, new object[] { 3 });
		EventDispatcher.SendEvent(EventName.SplitterOn, new object[0]);
		// While the market page is up, the market button is hidden and the face and cube buttons
		// are shown.
		EventDispatcher.SendEvent(EventName.BottomMenuFaceButtonVisible, new object[] { true });
		EventDispatcher.SendEvent(EventName.BottomMenuMarketButtonVisible, new object[] { false });
		EventDispatcher.SendEvent(EventName.BottomMenuCubeButtonVisible, new object[] { true });
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, new object[] { "Магазин" });
		EventDispatcher.SendEvent(EventName.PageTitleShow, new object[] { "Магазин" });
		EventDispatcher.SendEvent(EventName.WindowShow, new object[] { "Page_RightMarket", 0.5f });
		current_window = "Page_RightMarket";
	}

	/// <summary>
	/// Always hides the 3D window and shows the cube. Only "Page_StatisticInfo" and
	/// "Page_NewEditTarget" add anything beyond that; any other name stops there. current_window is
	/// not changed, so a later SetWindow2DMode still recognises the target page.
	/// </summary>
	public static void SetWindow3DMode()
	{
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeShow, new object[0]);
		if (current_window == "Page_StatisticInfo")
		{
			EventDispatcher.SendEvent(EventName.CubeInterfaceShow, new object[] { "Cube Statistic", 0.5f });
			// The pie and line buttons appear only when the statistics are not a friend
			// comparison.
			if (!MainModel.instance.stat_model.is_friend_compare)
			{
				EventDispatcher.SendEvent(EventName.BottomMenuStatisticPie, new object[] { true });
				EventDispatcher.SendEvent(EventName.BottomMenuStatisticLine, new object[] { true });
			}
			EventDispatcher.SendEvent(EventName.Window3DShow, new object[] { "Page_3D_StatisticHelpers", 0.5f });
			EventDispatcher.SendEvent(EventName.BottomMenu3DButton, new object[] { false });
			MainModel.instance.stat_model.GetStatsInfo(false);
		}
		else if (current_window == "Page_NewEditTarget")
		{
			EventDispatcher.SendEvent(EventName.CubeInterfaceShow, new object[] { "Cube Targets", 0.5f });
			EventDispatcher.SendEvent(EventName.Window3DShow, new object[] { "Page_3D_TargetHelpers", 0.5f });
			EventDispatcher.SendEvent(EventName.BottomMenu2DButton, new object[] { true });
			EventDispatcher.SendEvent(EventName.BottomMenu3DButton, new object[] { false });
		}
	}

	/// <summary>
	/// Acts only on the target page. ShowTargetInfo assigns "Page_NewEditTarget" again, so toggling
	/// 3D, 2D and 3D keeps matching.
	/// </summary>
	public static void SetWindow2DMode()
	{
		if (current_window == "Page_NewEditTarget")
		{
			EventDispatcher.SendEvent(EventName.BottomMenu2DButton, new object[] { false });
			ShowTargetInfo();
		}
	}

	/// <summary>
	/// selectedGroup is set before the request goes out. With group_id 7 the payload is
	/// {"group":7,"onlyFree":0}. Loading is shown after the request event, and current_window is
	/// left unchanged.
	/// </summary>
	public static void GoToFindFriend(int group_id)
	{
		UserData.selectedGroup = UserData.GetGroup(group_id);
		string json = "{\"group\":" + group_id + ",\"onlyFree\":0}";
		EventDispatcher.SendEvent(EventName.Request, new object[] { Agent.LICENSE_AGENT, Method.SEARCH_FOR_FRIENDS, json });
		EventDispatcher.SendEvent(EventName.RefreshBottomMenu, new object[0]);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.LoadingShow, new object[0]);
	}

	/// <summary>
	/// Sets the selected group and shows the users cube face with splitter index 0 off, without
	/// touching current_window or current_action.
	/// </summary>
	public static void GoToFriendGroup(int group_id)
	{
		UserData.selectedGroup = UserData.GetGroup(group_id);
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, new object[] { "Группа друзей" });
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeShow, new object[0]);
		EventDispatcher.SendEvent(EventName.SplitterSetIndex, new object[] { 0 });
		EventDispatcher.SendEvent(EventName.SplitterOff, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceShow, new object[] { "Cube Users", 0.1f });
	}

	/// <summary>
	/// Turns the splitter on at index 1 and shows the target list without updating current_window.
	/// </summary>
	public static void ShowTargetsList()
	{
		EventDispatcher.SendEvent(EventName.PageTitleShow, new object[] { "Цели" });
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, new object[] { "Цели" });
		EventDispatcher.SendEvent(EventName.SplitterSetIndex, new object[] { 1 });
		EventDispatcher.SendEvent(EventName.SplitterOn, new object[0]);
		EventDispatcher.SendEvent(EventName.RefreshBottomMenu, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowShow, new object[] { "Page_TargetList", 0.1f });
	}

	/// <summary>
	/// Enables the 3D button and records "Page_NewEditTarget", the name SetWindow3DMode and
	/// SetWindow2DMode need to act on the target page.
	/// </summary>
	public static void ShowTargetInfo()
	{
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, new object[] { "Цель" });
		EventDispatcher.SendEvent(EventName.BottomMenu3DButton, new object[] { true });
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.SplitterSetIndex, new object[] { 1 });
		EventDispatcher.SendEvent(EventName.SplitterOff, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeHide, new object[0]);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DShow, new object[] { "Page_NewEditTarget", 0.1f });
		current_window = "Page_NewEditTarget";
	}

	/// <summary>
	/// Same teardown as ShowTargetInfo, but without the 3D button and without assigning
	/// current_window. The previous name therefore stays in force for the mode toggles.
	/// </summary>
	public static void ShowTargetHistory()
	{
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, new object[] { "Анкета" });
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.SplitterSetIndex, new object[] { 1 });
		EventDispatcher.SendEvent(EventName.SplitterOff, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeHide, new object[0]);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DShow, new object[] { "Page_3D_History", 0.1f });
	}

	/// <summary>
	/// Skips everything when no statistics model exists. Otherwise it clears the three flags and
	/// empties the friend name and phrase.
	/// </summary>
	public static void ClearStatisticModel()
	{
		if (MainModel.instance.stat_model != null)
		{
			MainModel.instance.stat_model.is_friend_compare = false;
			MainModel.instance.stat_model.is_random_statistic = false;
			MainModel.instance.stat_model.is_friend_data_loading = false;
			MainModel.instance.stat_model.friend_name = string.Empty;
			MainModel.instance.stat_model.send_phrase = string.Empty;
		}
	}

	/// <summary>
	/// Hides every optional bottom-menu button that SetWindow3DMode and ShowTargetInfo can switch
	/// on, plus the target root, word and chat buttons.
	/// </summary>
	public static void ClearAllBottomCustomButtons()
	{
		EventDispatcher.SendEvent(EventName.BottomMenuStatisticPie, new object[] { false });
		EventDispatcher.SendEvent(EventName.BottomMenuStatisticLine, new object[] { false });
		EventDispatcher.SendEvent(EventName.BottomMenu3DButton, new object[] { false });
		EventDispatcher.SendEvent(EventName.BottomMenu2DButton, new object[] { false });
		EventDispatcher.SendEvent(EventName.BottomMenuTargetRoots, new object[] { false });
		EventDispatcher.SendEvent(EventName.BottomMenuTargetWords, new object[] { false });
		EventDispatcher.SendEvent(EventName.BottomMenuTargetChat, new object[] { false });
	}

	/// <summary>
	/// Purges the main model before broadcasting PurgeAllModels. It then hides the friend-messages
	/// button and marks chat history as not initialised.
	/// </summary>
	public static void PurgeAllModels()
	{
		RomanStaticInfo.ErrorLog("===Purge All Models===");
		MainModel.instance.Purge();
		EventDispatcher.SendEvent(EventName.PurgeAllModels, new object[0]);
		EventDispatcher.SendEvent(EventName.BottomMenuFriendMessages, new object[] { false });
		Chat.is_history_inited = false;
	}

	/// <summary>
	/// Queues the login request, shows the top menu button and then initialises purchasing, in that
	/// order.
	/// </summary>
	public static void UserInit()
	{
		// The "u" pattern formats a DateTime as-is, with a space between date and time and a
		// trailing Z, and does no UTC conversion. Removing the Z sends local time without the
		// marker; the os field is always "Android".
		string login_date = DateTime.Now.ToString("u").Replace("Z", string.Empty);
		string json = "{\"loginDate\" : \"" + login_date + "\", \"os\" : \"Android\"}";
		QueueServerRequestData request = new QueueServerRequestData();
		request.queueAgent = Agent.DIALOG;
		request.queueMethod = Method.CLIENT_LOGIN;
		request.queueKey = Caltevex.Lib.EncodeJsonString(json);
		request.timeout = 0.1f;
		MainModel.instance.AddQueueRequest(request);
		EventDispatcher.SendEvent(EventName.ShowTopMenuButton, new object[] { true });
		PurchaseController.Init();
	}

	/// <summary>
	/// Sends the same search request as GoToFindFriend, but also logs at error level and records
	/// "Page_FindFriend" in current_window.
	/// </summary>
	public static void GotoFindFriend(int group_id)
	{
		Debug.LogError("GotoFindFriend");
		UserData.selectedGroup = UserData.GetGroup(group_id);
		string json = "{\"group\":" + group_id + ",\"onlyFree\":0}";
		EventDispatcher.SendEvent(EventName.Request, new object[] { Agent.LICENSE_AGENT, Method.SEARCH_FOR_FRIENDS, json });
		EventDispatcher.SendEvent(EventName.RefreshBottomMenu, new object[0]);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.LoadingShow, new object[0]);
		current_window = "Page_FindFriend";
	}

	/// <summary>
	/// Selects the cube bottom button, re-enables the messages button and clears statistics flags
	/// before rebuilding the cube page with splitter index 0 off. current_action is not changed.
	/// </summary>
	public static void GoToCube()
	{
		EventDispatcher.SendEvent(EventName.BottomMenuSelect, new object[] { BottomMenuButton.Cube });
		EventDispatcher.SendEvent(EventName.BottomMenuFriendMessages, new object[] { true });
		ClearStatisticModel();
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.SplitterSetIndex, new object[] { 0 });
		EventDispatcher.SendEvent(EventName.SplitterOff, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeShow, new object[0]);
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DShow, new object[] { "Page_3D_Cube", 0.5f });
		current_window = "Page_3D_Cube";
	}

	/// <summary>
	/// Tears down every view and shows the login page with 3f as second payload, and models are
	/// purged only after that. current_action is not reset here, so Show_Cube's first-entry branch
	/// stays skipped after this.
	/// </summary>
	public static void GoToLogin()
	{
		EventDispatcher.SendEvent(EventName.FaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowHide, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DHide, new object[0]);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide, new object[0]);
		EventDispatcher.SendEvent(EventName.SplitterSetIndex, new object[] { 0 });
		EventDispatcher.SendEvent(EventName.SplitterOff, new object[0]);
		EventDispatcher.SendEvent(EventName.Window3DShow, new object[] { "Page_3D_Login", 3f });
		current_window = "Page_3D_Login";
		PurgeAllModels();
	}

	/// <summary>
	/// Hides any open modal before showing the terms modal, then passes real and rzm unchanged as
	/// third and fourth payload items.
	/// </summary>
	public static void ShowTermsModal(string real, string rzm)
	{
		EventDispatcher.SendEvent(EventName.WindowModalHide, new object[0]);
		EventDispatcher.SendEvent(EventName.WindowModalShow, new object[] { "Modal_Terms", 0.1, real, rzm });
	}
}
