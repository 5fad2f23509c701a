/// <summary>
/// String event names for XMPP sync, dialog and target loading, returning to the main screen, chat
/// history next-page requests and replies, pie chart item info, and line graph info.
/// </summary>
public class GlobalEvents {

	public const string XMPP_ON_SYNC = "xmpp_on_sync";
	public const string ON_LOAD_DIALOG_INFO = "on_load_dialog_info";
	public const string ON_TARGETS_LOAD = "on_targets_load";
	public const string ON_TARGETS_LIST_LOADED = "on_targets_list_loaded";
	public const string GO_TO_MAIN_SCREEN = "go_to_main_screen";
	public const string GET_CHAT_HISTORY_NEXT_PAGE = "get_chat_history_next_page";
	public const string SET_CHAT_HISTORY_NEXT_PAGE = "set_chat_history_next_page";
	public const string SHOW_PIE_CHART_ITEM_INFO = "show_pie_chart_item_info";
	public const string HIDE_PIE_CHART_ITEM_INFO = "hide_pie_chart_item_info";
	public const string GET_LINE_GRAPH_INFO = "get_line_graph_info";
}
