/*
 * Declares the shared enumerations and delegate types that the rest of the app passes around.
 * These cover event identifiers for EventDispatcher, debug-log categories, animation and UI codes,
 * user roles and statuses, and chart and JSON tag values. Most enums give explicit numbers, so a
 * member's value is its initializer rather than its position, and the gaps between bands leave
 * numbers unused. The file also declares callback delegates taking zero to three arguments and two
 * interfaces for graph caching and path finding. It contains no executable logic.
 */
using System.Collections.Generic;

/// <summary>
/// With no initializers, the members are numbered 0 and 1 in declaration order.
/// </summary>
public enum AgentType { 
	CaltevexParsing,
	DevNodeJSAgent,
}

/// <summary>
/// Values fall in bands: 10 to 80 in steps of ten for the first block, the 200s for the Emo_
/// members and BigEyes, 300 for Blink and 400 for Shirt. Casting to int yields these numbers, for
/// example (int)AnimClip.Emo_Happy is 211, and none is the default 0.
/// </summary>
public enum AnimClip {
	none 	= 0,
	A_I = 10,
	E_C_K_N = 20,
	F_V = 30,
	G_R_S_Y_Z = 40,
	L_D_TH = 50,
	M_B_P = 60,
	O = 70,
	U = 80,

	Emo_Sadness 	= 202,
	Emo_Fear 		= 203,
	Emo_Contempt 	= 204,
	Emo_Happy 		= 211,
	Emo_Anger 		= 217,
	Emo_Disgust 	= 220,
	Emo_Surprise 	= 222,
	Emo_Pupil 		= 230,
	BigEyes 		= 250,

	Blink 			= 300,

	Shirt 			= 400,
}

public enum BottomMenuButton { 
	Market,
	Face,
	Cube,
	Friends
}

/// <summary>
/// The values equal the positions 0 to 5. Because they are written out, moving a member in the
/// source does not change its number.
/// </summary>
public enum CIGroupsMode { 
	Find = 0,
	Request_In = 1,
	Request_Out = 2,
	Request_Confirm = 3,
	View = 4,

	Six = 5
}
/// <summary>
/// Show how to define custom callbacks
/// </summary>
public delegate void Callback();
/// <summary>
/// These overloads can share the name Callback because C# distinguishes delegate types by their
/// number of type parameters. Each returns nothing and takes one, two or three arguments of the
/// given types.
/// </summary>
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

/// <summary>
/// With no initializers, TYPING, ACTIVE and CLEAR are 0, 1 and 2, so a default ChatState is TYPING.
/// </summary>
public enum ChatState { TYPING, ACTIVE, CLEAR }

public enum ChatVisualState { FULL, WITH_FACE, HIDE }

/// <summary>
/// None is 0 and is therefore the value of an unset ConnectStatus field.
/// </summary>
public enum ConnectStatus
{
	None,
	Connecting,
	Success,
	Error
}

/// <summary>
/// Numeric order differs from declaration order. ServerData is 121, between Server_Request at 120
/// and Server_Receive at 122, so sorting or comparing by value places it between them. The 1000
/// band begins at ChatDebug and runs through Sound at 1005.
/// </summary>
public enum DebugLogType { 
	None		= 0,
	Error		= 10,
	Connect		= 100,
	XMPP		= 110,
	Server_Request = 120,
	Server_Receive = 122,
	ServerData	= 121,
	Synthesis	= 130,

	Test001		= 140,
	Jarvis		= 150,

	ChatDebug 			= 1000,
	ChatHistory 		= 1001,

	Util 				= 1002,
	ErrorUtil 			= 1003,
	InfoUtil 			= 1004,

	Sound 				= 1005
}

/// <summary>
/// No member has an initializer, so each value is its position counted from None at 0, and the
/// regions only group the source. Unity stores a serialized enum as its integer. Adding or removing
/// a member anywhere but the end therefore changes the number of every later member and the meaning
/// of any stored value.
/// </summary>
[System.Serializable]
public enum EventName
{
	None,

	#region Main
	///***Main*** // GoogleLogEvent
	GoogleLogEvent,
	LogFileAdd,
	ClientReady,
	RunClient,
	#endregion

	#region Connect
	ConnectStart,
	ConnectError,
	ConnectSuccess,
	ConnectErrorHide,
	#endregion

	#region UI
	///***UI*** 
	UI,
	UI_ComponentLoaded,
	UI_ComponentChanged,
		
	//***UU***
	ScreenResized,
	InputFieldChanged,

	TextTyping,
	TextPause,
	SpeechBreak,

	ChangeFindFriendButtonVisible,
	PageList,
	PageListButtonSelect,

	Page3DTitleShow,
	Page3DTitleHide,
	Page3DTitleRestore,
	PageDescShow,
	PageDescHide,

	User,
	UserBuddyAdd,
	UserAccessLevel,

	UpdateCubeItems,
	UpdateChatListPosition,

	Sound,
	SoundVolume,
	SoundPlay,
	SoundStop,

	CameraZoomDelta,

	CreationTargetError,

	Window,
	WindowShow,
	WindowHide,

	Window3DShow,
	Window3DHide,

	WindowModalShow,
	WindowModalHide,

	WindowRemove,

	Fader,
	FaderShow,
	FaderHide,

	FixationLastMessageInPack,
	#endregion

	#region Server
	Server,
	ServerConnect,
	ServerConnectError,
	ServerConnected,
	ServerDisconnect,
	ServerDisconnected,
	#endregion

	#region Login
	Login,
	LoginShow,
	LoginHide,
	LoginAuthorization,
	LoginSend,
	LoginStart,
	LoginError,
	LoginSuccess,
	LogOut,
	LoginVK,
	#endregion

	#region AdminDataBus
	AdminDataBus,
	AdminDataBusShow,
	AdminDataBusHide,
	AdminDataBusMethodsShow,
	AdminDataBusMethodsHide,
	AdminDataBusSelectAgent,
	AdminDataBusSelectMethod,
	#endregion

	#region AdminAgentSetup
	AdminAgentSetup,
	AdminAgentSetupShow,
	AdminAgentSetupHide,
	Agent,
	AgentAdd,
	AgentAdded,
	//***Job***
	Job,
	JobResult,
	#endregion

	#region Loading
	///***Loading***
	Loading,
	LoadingShow,
	LoadingHide,

	LoadingErrorShow,
	LoadingErrorHide,
	#endregion

	#region Log
	Log,
	LogAdd,
	LogAdded,
	LogWindowShow,
	LogWindowHide,
	#endregion

	#region AgentInfo
	AgentInfoAdd,
	AgentInfoChanged,
	#endregion

	#region EditText
	EditText,
	EditTextWindowShow,
	EditTextWindowHide,
	#endregion

	#region Dialog
	Dialog,
	DialogWindowShow,
	DialogWindowHide,
	DialogInfoShow,
	DialogInfoHide,
	DialogSetupShow,
	DialogSetupHide,
	DialogAsk,
	DialogAnswer,
	DialogSpeech,
	ShowChatHistory,
	AnswerWindowShow,
	AnswerWindowHide,
	#endregion

	#region Chat
	JabberUserInfo,
	JabberUserInfoUpdated,
	Chat,
	ChatPresence,
	ChatUserAdd,
	ChatUserAdded,
	ChatUserSet,
	ChatInputMessage,
	ChatSendMessage,
	ChatAddMessage,
	ChatAddSystemDialog,
	ChangeChatStateVisual,
	ChangeSystemChatStateVisual,
	ShowChatDialogButtons,
	ChatAddMessageToHistory,

	ChatWindowShow,
	ChatWindowHide,

	ChatStatusChanged,

	ChatMessageAddChar,
	ChatSelectWordInUserMessage,
	ChatMessageSpeech,
	ChatMessageSpeechAnim,
	ChatMessageSpeechStart,
	ChatMessageSpeechEnd,
	ChatMessageSynthesis,

	ChatSendMessageEnable,
	CheckChatDialogAvailable,

	ClearDialogButtons,
	ResetChatInputSize,

	UpdateUnreadMessages,
	ResetUnreadMessages,
	UpdateFriendMessagesVisual,
	UpdateUnreadMessagesVisual,

	CheckUserActivity,
	OffUserActivityIcon,

	BlockFriendChat,
	#endregion

	#region Synthesis
	SynthesisStarted,
	SynthesisTalk,
	SynthesisEnded,

	// Синтез
	SynthesisInit,
	SynthesisSetEmo,
	SynthesisSetEmoHead,
	SynthesisSetEmoEyes,
	SynthesisError,

	FaceSetMode,

	SpeechPlayStarted,
	SpeechPlayEnded,

	SpeechPlayReady,
	#endregion

	#region Roster
	UpdateFriends,
	RosterChanged,
	RosterUsersRefresh,
	RosterLoaded,
	RosterPresence,
	RosterGroupChanged,
	RosterUserDataChange,
	RosterUserDataChanged,
	RosterUserAdded,
	RosterUserChanged,
	RosterUserRemoved,

	/// <summary>
	/// The xmpp component sends these for each incoming message, with sender, text and an optional
	/// third argument.
	/// </summary>
	RosterReceiveMessage,
	RosterReceiveCommand,
	RosterCommand,
	#endregion

	#region Targets
	Parsing,
	ParsingWindowShow,
	ParsingWindowHide,
	ParsingAsk,
	ParsingAnswer,
	#endregion

	#region Cube
	Cube,
	CubeShow,
	CubeHide,

	CubeInterfaceShow,
	CubeInterfaceHide,

	CubeWindowShow,
	CubeWindowHide,

	CubeColliderSelect,

	CubeItemAdd,
	CubeItemAim,
	CubeItemSelect,
	CubeItemSelectByChar,
	CubeItemSelected,
	CubeItemUnselected,

	CubeRootChange,
	CubeRootChanged,

	CubeItemsClear,
	CubeItemsRayUpdate,

	CubeSetCentr,

	CubeItemChatSelected,
	CubeSetRootInfo,


	CubeShowRoots3D,

	CubeGroupShow,
	CubeGroupHide,

	CubeItemUpdate,
	CubeItemRemove,
	#endregion

	#region Jarvis
	JarvisShow,
	JarvisHide,

	JarvisSetRoots,
	JarvisInputRoots,
	JarvisShowRoots,

	JarvisShowLines,
	JarvisShowLinesReady,
	JarvisShowLinesDraw,
	JarvisShowLinesClear,
	#endregion

	#region Face
	Face,
	FaceShow,
	FaceHide,

	FaceInterfaceShow,
	FaceInterfaceHide,

	FriendInfoUpdate,
	FriendInfoUpdateReady,

	FriendStatusChanged,
	#endregion

	#region Splitter
	SplitterClick,
	SplitterMoveRight,
	SplitterMoveLeft,
	SplitterOn,
	SplitterOff,
	SplitterSetIndex,
	#endregion

	#region Statistic
	SetupRootStatisticInfo,

	ShowLineStatistic,
	CreateLineStatistic,

	TreeWindowShow,
	TreeWindowHide,

	TreeAsk,
	TreeAnswer,

	TargetChatBegin,

	SetTargetsRootsMode,
	SetTargetsWordsMode,

	Statistic,
	StatisticWindowShow,
	StatisticWindowHide,

	StatisticReceiveData,

	StatisticCalendarShow,
	StatisticCalendarHide,
	StatisticCalendarSet,

	StatisticSelectRule,
	SelectLineGraphNode,
	DeselectLineGraphNode,

	SendLineStatisticShortTable,

	ShowStatisticAnalysisData,
	#endregion

	#region CI Calendar
	Calendar,
	CalendarShow,
	CalendarHide,
	CalendarSelectDate,
	#endregion

	#region AdminPanel
	AdminPanel,
	AdminPanelShow,
	AdminPanelHide,
	AdminPanelRequestData,
	AdminPanelReceiveData,
	AdminPanelSaveItem,
	AdminPanelSaveData,
	AdminPanelListItemAdd,
	AdminPanelListItemSelect,
	#endregion

	#region Api
	Api,

	ReceiveData,

	// Запрос на ответ
	SendAskQuestion,
	ReceiveAskQuestion,

	// Отправка статистики
	SendStatistic,
	ReceiveStatistic,

	// Администрирующие данные
	ReceiveAdminData,
	ReceiveAdminDataItem,

	ReceiveParsing,

	// Запрос ответа на команду
	Request,
	RequestData,
	RequestMethod,

	RequestGetRules,
	RequestSetRules,
	RequestGetRoots,

	Receive,

	ReceiveGetRules,
	ReceiveSetRules,
	ReceiveGetRoots,
	ReceiveAnswer,
	ReceiveGetManifest,
	#endregion

	#region Register
	Register,
	RegisterLocal,
	RegisterVK,
	RegisterFB,
	#endregion

	#region Send XMPP
	/// <summary>
	/// The xmpp component listens for XMPPConnect and XMPPDisconnect and sends XMPPConnected,
	/// XMPPConnectError, XMPPCommand and XMPPDisconnected.
	/// </summary>
	XMPP,
	XMPPConnect,
	XMPPConnected,
	XMPPConnectError,
	XMPPCommand,
	XMPPDisconnect,
	XMPPDisconnected,
	LicenseNo,
	#endregion

	LectureInfo,
	LectureData,

	// Ответ системы
	///***System***
	SystemAnswerSend,
	ParsingSystemAnswer,

	FriendInfoListUsers,

	///***Communication***
	UIElementChangedSize,


	#region Botton menu
	///***Botton menu***
	BottomMenuSelect,
	BottomMenu,
	BottomMenuFriends,
	BottomMenuFriendMessages,
	RefreshBottomMenu,
	BottomMenu3DButton,
	BottomMenu2DButton,
	BottomMenuStatisticPie,
	BottomMenuStatisticLine,
	BottomMenuTargetWords,
	BottomMenuFaceButtonVisible,
	BottomMenuMarketButtonVisible,
	BottomMenuCubeButtonVisible,
	BottomMenuTargetRoots,
	BottomMenuTargetChat,
	#endregion


	OnTargetsLoad,

	GetLineStatistic,

	//Файловый сервер
	FileRecieve,
	TxtFileLoaded,
	ImageBytesCreated,
	UserAvatarChanged,
	UserAvatarLoadedFromServer,

	SocketMessageReceive,

	//Загрузка аудио файлов для синтеза
	StartLoadVoice,

	PurgeAllModels,

	UnblockChat,

	NewTargetReset,
	StupidSwitchsChanged,

	UpdateFriendMessagesNodeView,
	
	SetRegisterLogin,
	
		
	MarketChangeInfo,
	MarketNodeSelectionUpdate,

	UpdateMarketVisuals,

	UserAvatarsLoaded,
	
	ShowScreenShotController,

	ButtonBackShow,
	ButtonBackHide,
	ButtonBackSelect,

	ChatStateChanged,
	ButtonBackAddCall,
	ShowTopMenu,

	ShowTopMenuButton,
	PageTitleShow,
	PageTitleHide,

	// GPS
	StartGeoTrack,
}

/// <summary>
/// Numbered by position from WISH at 0 to BASE at 9.
/// </summary>
public enum ExtendsStatisticType {
	WISH,
	ACTION,
	EMOTION,
	STRENGTH_VECTOR,
	ACTIVITY,
	INSULARITY,
	INSTINCT,
	WORDS,
	BEHAVIOR,
	BASE
}

public enum FitToText
{
	/// <summary>
	/// None, Width and Height are 0, 1 and 2, the same numbers they have in ResizeToText below.
	/// </summary>
	None,
	Width,
	Height
}

public interface IWMG_Caching_Functions
{
    /// <summary>
    /// The cache, list and flag parameters are passed by ref, so an implementation can replace the
    /// caller's cache or list and set the caller's flag in place.
    /// </summary>
    void updateCacheAndFlagList<T> (ref List<T> cache, List<T> val, ref bool flag);
    void updateCacheAndFlag<T> (ref T cache, T val, ref bool flag);

    /// <summary>
    /// Both swap methods take their arguments by ref, so an implementation exchanges the caller's
    /// own variables.
    /// </summary>
    void SwapVals<T>(ref T val1, ref T val2);
    void SwapValsList<T>(ref List<T> val1, ref List<T> val2);

}
public interface IWMG_Path_Finding
{
    List<WMG_Link> FindShortestPathBetweenNodes(WMG_Node fromNode, WMG_Node toNode);
    /// <summary>
    /// This signature differs from the unweighted one only by the added includeRadii flag, and both
    /// return a list of WMG_Link.
    /// </summary>
    List<WMG_Link> FindShortestPathBetweenNodesWeighted(WMG_Node fromNode, WMG_Node toNode, bool includeRadii);
}

/// <summary>
/// LevelAccess and Role name the same three levels with different numbers: 0, 10 and 20 against 10,
/// 50 and 100. Casting one to the other through int therefore does not map level to level, though
/// both ascend from USER to ROOT.
/// </summary>
public enum LevelAccess { 
	USER		= 0,
	DEVELOPER	= 10,
	ROOT		= 20
}

/// <summary>
/// A parameterless delegate returning nothing, so any void method without arguments can be
/// assigned.
/// </summary>
public delegate void LineReader();

public enum LocalSettingsType {
	/// <summary>
	/// The only member, so it is also the default value 0.
	/// </summary>
	UNREAD_MESSAGES
}

public enum MessengerMode
{
	DONT_REQUIRE_LISTENER,
	REQUIRE_LISTENER
}

public enum PS_Type
{
    Line,
    Curve,
    Sphere
}

public enum ResizeToText
{
	None,
	Width,
	Height,
	/// <summary>
	/// WidthHeight, at 3, is the only value with no counterpart in FitToText.
	/// </summary>
	WidthHeight
}

public enum Role {
	USER = 10,
	DEVELOPER = 50,
	ROOT = 100
}

/// <summary>
/// No member has the value 0, so default(RoleAction) is neither Hide nor Block.
/// </summary>
public enum RoleAction { 
	Hide = 10,
	Block = 20
}

public enum SelectionFlag
{
	LEFT_TOP,
	RIGHT_TOP,
	LEFT_BOTTOM,
	RIGHT_BOTTOM
}

public enum SpeechSaveStatus {
	/// <summary>
	/// None is 0 and distinct from Off, so a freshly defaulted field reads None rather than Off.
	/// </summary>
	None,
	Off,//Выкл
	Ready,//готов к записи
	Recording,//записывает
	Working,//процесс подготовки записи
	Wait//таймер перед следующей записью
}

public enum SynthAnimGroup {
	/// <summary>
	/// None at 0 is the default, and the two groups sit at 10 and 20.
	/// </summary>
	None = 0,
	Phoneme = 10,
	Emo = 20
}

public enum TypeASR
{
	Yandex,
	Sphinx,
	PocketSphinx
}

public enum TypeError {
	/// <summary>
	/// The single member is 0 and also the default value.
	/// </summary>
	NoConnect
}

public enum UIElementID
{
	/// <summary>
	/// Numbered by position from CHAT at 0 to TARGET_ROOTS_NODE at 10.
	/// </summary>
	CHAT,
	SYSTEM_CHAT,
	CHAT_DATE_SEPARATOR,
	TARGET_NODE,
	LINE_GRAPH_NODE,
	SYSTEM_DIALOG_BUTTON,
	DIALOG_BUTTON,
	CUSTOM_LABEL,
	TARGET_WORDS_NODE,
	TARGET_WORDS_NODE_NO_BG,
	TARGET_ROOTS_NODE
}

/// <summary>
/// Serializable with fixed, gapped values: None is 0, the request and confirm states are 10 to 30,
/// Friend is 100, and Remove, NoActive and System span 200 to 300. Adding a member between them
/// leaves existing numbers unchanged.
/// </summary>
[System.Serializable]
public enum UserStatus
{
	None,
	Request_Out = 10,
	Request_In = 20,
	Confirm = 30,
	Friend = 100,
	Remove = 200,
	NoActive = 210,
	System = 300
}

public static class WMG_Enums
{
    /// <summary>
    /// This enum is nested, so code names it WMG_Enums.labelTypes. The static class holds nothing
    /// else.
    /// </summary>
    public enum labelTypes
    {
        None,
        Labels_Only,
        Labels_Percents,
        Labels_Values,
        Labels_Values_Percents,
        Values_Only,
        Percents_Only,
        Values_Percents
    }
}

namespace SimpleJSON
{
	/// <summary>
	/// Numbering starts at 1, so the default 0 matches no member.
	/// </summary>
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7
	}
}

namespace UTNotifications
{
	/// <summary>
	/// This enum has the same names and numbers as SimpleJSON.JSONBinaryTag but is a separate type.
	/// Each namespace's code uses its own, and converting between the two needs a cast through int,
	/// which keeps the meaning.
	/// </summary>
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7
	}
}
