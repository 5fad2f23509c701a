/*
 * Switches the statistics screens by sending show and hide events and setting flags on
 * MainModel.instance.stat_model before requesting data. List views open Page_Statistic,
 * SetWindow3DMode shows the cube, and the info views open Page_StatisticInfo as a pie or line
 * graph. Each list method stores itself in current_callback.
 */
using UnityEngine;

public class StatisticController {
	public StatisticController() {
	}

	public System.Action current_callback;
	public void ShowStatisticList() {
		// Sent before current_callback changes, using the current value of
		// MainController.current_action.
		EventDispatcher.SendEvent(EventName.ButtonBackShow, MainController.current_action);
		current_callback = ShowStatisticList;
		MainModel.instance.stat_model.is_full_friend_statistic = false;
		MainModel.instance.stat_model.is_friend_compare = false;
		EventDispatcher.SendEvent(EventName.FaceHide);
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Cтатистика");
		EventDispatcher.SendEvent(EventName.WindowHide);
		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.CubeHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent(EventName.WindowShow, "Page_Statistic", 0.5f);
		// A pending random selection is generated once and its flag cleared.
		if (MainModel.instance.stat_model.is_random_statistic) {
			MainModel.instance.stat_model.is_random_statistic = false;
			MainModel.instance.stat_model.GenerateRandomChoice();
		}
		EventDispatcher.SendEvent(EventName.RefreshBottomMenu);
		MainController.current_window = "Page_StatisticInfo";
	}

	public void ShowFriendStatisticList()
	{
		// Unlike ShowStatisticList, this saves the page stack first, leaves the face shown and
		// sets full-friend mode.
		Main.SaveStackPages();
		EventDispatcher.SendEvent(EventName.ButtonBackShow, MainController.current_action);
		current_callback = ShowFriendStatisticList;
		MainModel.instance.stat_model.is_full_friend_statistic = true;
		MainModel.instance.stat_model.is_friend_compare = false;
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Cтатистика");
		EventDispatcher.SendEvent(EventName.WindowHide);
		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.CubeHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent(EventName.WindowShow, "Page_Statistic", 0.5f);
		if (MainModel.instance.stat_model.is_random_statistic)
		{
			MainModel.instance.stat_model.is_random_statistic = false;
			MainModel.instance.stat_model.GenerateRandomChoice();
		}
		EventDispatcher.SendEvent(EventName.RefreshBottomMenu);
		MainController.current_window = "Page_StatisticInfo";
	}

	public void SetWindow3DMode() {
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Cтатистика");
		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.CubeShow);
		EventDispatcher.SendEvent(EventName.CubeInterfaceShow, "Cube Statistic", 0.5f);
		// The pie and line buttons are enabled only outside friend comparison.
		if (!MainModel.instance.stat_model.is_friend_compare) {
			EventDispatcher.SendEvent(EventName.BottomMenuStatisticPie, true);
			EventDispatcher.SendEvent(EventName.BottomMenuStatisticLine, true);
		}
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_StatisticHelpers", 0.5f);
		MainModel.instance.stat_model.GetStatsInfo();
	}

	public void GetStartStatistic() {
		// Uses fixed request parameters with the BASE type, then GetStatsInfo(true).
		MainModel.instance.stat_model.SetupStatisticRequestParams(103, 22, string.Empty, string.Empty, ExtendsStatisticType.BASE);
		MainModel.instance.stat_model.GetStatsInfo(true);
	}

	public void ShowStatisticInfo() {
		// Pie view: clears the line flag, enables the line button and disables the pie button.
		MainModel.instance.stat_model.is_line_statistic_show = false;
		EventDispatcher.SendEvent(EventName.CubeHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent(EventName.LoadingShow);
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Статистика");
		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.FaceHide);
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_StatisticInfo", 0.01f);
		EventDispatcher.SendEvent(EventName.BottomMenu3DButton, true);
		EventDispatcher.SendEvent(EventName.BottomMenuStatisticLine, true);
		EventDispatcher.SendEvent(EventName.BottomMenuStatisticPie, false);
		MainController.current_window = "Page_StatisticInfo";
		MainModel.instance.stat_model.GetStatsInfo();
	}

	public void ShowLineStatisticInfo() {
		// The line-graph counterpart of ShowStatisticInfo: enables the pie button and requests
		// line graph data.
		MainModel.instance.stat_model.is_line_statistic_show = true;
		EventDispatcher.SendEvent(EventName.LoadingShow);
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Статистика");
		EventDispatcher.SendEvent(EventName.RefreshBottomMenu);
		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.FaceHide);
		EventDispatcher.SendEvent(EventName.CubeHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent(EventName.Window3DShow, "Page_StatisticInfo", 0.5f);
		EventDispatcher.SendEvent(EventName.BottomMenuStatisticPie, true);
		MainController.current_window = "Page_StatisticInfo";
		MainModel.instance.stat_model.GetLineGraphInfo();
	}

	/// <summary>
	/// Leaves is_full_friend_statistic and the random choice untouched.
	/// </summary>
	public void ShowFriendCompareStatisticList() {
		Main.SaveStackPages();
		EventDispatcher.SendEvent(EventName.ButtonBackShow, MainController.current_action);
		current_callback = ShowFriendCompareStatisticList;
		MainModel.instance.stat_model.is_friend_compare = true;
		EventDispatcher.SendEvent(EventName.RefreshBottomMenu);
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Cтатистика");
		EventDispatcher.SendEvent(EventName.WindowHide);
		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.CubeHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent(EventName.WindowShow, "Page_Statistic", 0.5f);
		MainController.current_window = "Page_StatisticInfo";
	}

	/// <summary>
	/// friend_name takes the id as given, and full-friend mode is cleared before the list opens.
	/// </summary>
	public void GoToFriendCompareStatistic(string friend_id) {
		EventDispatcher.SendEvent(EventName.LoadingShow);
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, "Статистика");
		MainModel.instance.stat_model.is_full_friend_statistic = false;
		MainModel.instance.stat_model.friend_name = friend_id;
		MainModel.instance.stat_model.is_friend_compare = true;
		ShowFriendCompareStatisticList();
	}

	/// <summary>
	/// ShowStatisticList then resets both friend flags.
	/// </summary>
	public void GoToPhraseStatistic(string phrase) {
		MainModel.instance.stat_model.send_phrase = phrase;
		ShowStatisticList();
	}
}
