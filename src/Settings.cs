/*
 * Names of server agents and of the methods they expose, as strings written into job requests and
 * compared against job replies. ApiManager.Request writes an Agent value into method.agentName and
 * a Method value into method.name. Replies are routed by comparing those same fields, as Admin
 * does for the admin agent's getRules and setRules.
 */
using UnityEngine;

using Caltevex;

/// <summary>
/// Several constants hold the same string: STATISTIC, NODE_JS_AGENT, ADMIN_CORE, CUBE, ADMIN_SETUP
/// and ROOT_INFO; JAVA and JAVA_AGENT; STATISTIC_DB and DIALOG_INFO. Any comparison on agentName
/// treats each group as one agent.
/// </summary>
public class Agent {

	public static string JAVA = "JavaAgent";
	public static string STATISTIC = "NodeJSAgent";
	public static string NODE_JS_AGENT = "NodeJSAgent";
	/// <summary>
	/// Admin accepts only job results whose agent name equals this value.
	/// </summary>
	public static string ADMIN_CORE = "NodeJSAgent";
	/// <summary>
	/// DIALOG is the only agent whose request argument ApiManager names "txt" instead of
	/// "inputData".
	/// </summary>
	public static string ANSWER = "Answer";
	public static string DIALOG = "Dialog";
	public static string PARSING = "Parsing";
	public static string TREE = "GraphBuilder";
	public static string STATISTIC_DB = "NodeJSMongoAgent";

	public static string SERVER_STAT = "ServerStat";
	public static string CUBE = "NodeJSAgent";
	public static string ADMIN_SETUP = "NodeJSAgent";

	public static string DIALOG_INFO = "NodeJSMongoAgent";
	public static string JAVA_TTS = "JavaTtsAgent";
	public static string ROOT_INFO = "NodeJSAgent";
	public static string JAVA_ARS_AGENT = "JavaAsrAgent";

	public static string OPENFIRE_CALTEVEX_PLUGIN_AGENT = "OpenfireCaltevexPluginAgent";

	public static string OPENFIRE_PLUGIN_AGENT = "OpenfirePluginAgent";
	public static string STATISTIC_OPEN_FIRE_AGENT = "StatisticOpenfireAgent";

    public static string KOLUCHI_NODE_JS_AGENT = "KoluchiNodeJSAgent";

	public static string JAVA_AGENT = "JavaAgent";

	public static string SPHINX_AGENT = "SphinxJSAgent";

	/// <summary>
	/// ApiManager treats a failed job from this agent as a license failure. It hides loading,
	/// returns to the face dialog and, for most methods, starts the payment request.
	/// </summary>
	public static string LICENSE_AGENT = "LicenseAgent";
}


/// <summary>
/// Method names, mostly public static fields that can be reassigned at runtime. The const ones are
/// fixed at compile time and can serve as switch case labels.
/// </summary>
public class Method{

	/// <summary>
	/// A license failure on this method or on GET_FRIEND_ROOTS also removes the statistic window.
	/// </summary>
	public static string GET_ROOTS = "getRoots";
	public static string GET_FRIEND_ROOTS = "getRootsForFriend";
    public static string GET_COMPARE_FRIEND_ROOTS = "getRootsForCompare";
    /// <summary>
    /// getRules and setRules carry the admin rules. A setRules reply is read back from its own
    /// request argument.
    /// </summary>
    public static string GET_RULES = "getRules";
	public static string SET_RULES = "setRules";
	public static string ANSWER_QUESTION = "answerQuestion";
	public static string ASK_PERFECT_QUESTION = "askPerfectQuestion";
	public static string GET_PNG_FROM_DOT = "getPngFromDot";
	/// <summary>
	/// Holds the same name as DELETE_USER_WORDS.
	/// </summary>
	public static string DEL_USER_WORDS = "delUserWords";
	public static string GET_SERVER_STAT = "getServerStat";
	public static string GET_ROOTS_3D = "getRoots3D";
	
	public static string GET_SETTINGS = "getSettings";
	public static string PUT_SETTINGS = "putSettings";
	public static string GET_WORD_CORRECTION = "getWordCorrection";
	public static string ADD_NEW_WORD_FROM_USER = "addNewWordFromUser";


	public static string GET_TTS_AUDIO = "getTtsAudioFromHttp";
	public static string GET_TTS_AUDIO_DURATION = "getOpenMaryAudioAndDurationFromHttp";

	public static string GET_TABLE_DATA = "getTableData";

	public static string GET_YANDEX_ASR = "getYandexASR";
	public static string GET_SPHINX_ASR = "getSphinx4ASR";
	public static string GET_POCKET_SPHINX_ASR = "getPocketSphinxASR";


	
	public static string GET_CONTACT_GROUPS = "getContactGroups";
	/// <summary>
	/// When a job for this method fails with an error string, that string is shown in a modal
	/// message window.
	/// </summary>
	public static string SEARCH_FOR_FRIENDS = "searchForFriends";
	public static string GET_USER_INFO = "getUserInfo";
	public static string GET_USER_DATA = "getUserData";
	/// <summary>
	/// A license failure on this method also removes the target list window.
	/// </summary>
	public static string GET_TARGETS = "getTargets";
	public static string GET_USERS_INFO = "getUsersInfo";
	public static string GET_SIMPLE_USER_INFO = "getSimpleUserInfo";
	public static string SET_SIMPLE_USER_INFO = "setSimpleUserInfo";
	public static string ADD_USER_WORDS = "addUserWords";
	public static string SET_ACCOUNT_NOT_ACTIVE = "setAccountNotActive";
	public static string SEND_ADD_USER_WORDS = "sendAddUserWords";
	public static string GET_WORDS_SYN_GROUPS = "getWordsSynGroups";
	public static string CLIENT_LOGIN = "clientLogin";
	public static string GET_OPEN_MARY_AUDIO_AND_DURATION_FROM_ID = "getOpenMaryAudioAndDurationFromId";
	public static string UPDATE_USER_PASSWORD = "updateUserPassword";
	public static string SEND_FEEDBACK = "sendFeedback";
	public static string GET_LEMMAS_SYN_GROUPS = "getLemmasSynGroup";
	public static string GET_FRIENDS = "getFriends";
	public static string ADD_FRIEND = "addFriend";
	public static string SEND_FRIEND_REQUEST = "sendFriendRequest";
	public static string REMOVE_FRIEND = "removeFriend";
	public static string DELETE_ME = "deleteMe";
	public static string UPDATE_RELEASE = "updateRelease";
	public static string GET_USER_CHAT_HISTORY = "getUserMessageHistory";
	public static string GET_AVATAR = "getAvatar";
	public static string GET_BIG_AVATAR = "getBigAvatar";
	public static string SET_AVATAR = "setAvatar";
	public static string GET_AVATAR_HASHES = "getAvatarHashes";

	public static string GET_MARKET_ITEMS = "getMarketItems";

	public static string GET_USER_LICENSE = "getUserLicense";
	public static string GET_LICENSE_INTERNAL = "getLicenseInternals";
	public static string GET_PAYMENT_URL = "getPaymentUrl";
	public static string SET_GOOGLE_TOKEN = "setGoogleToken";

    public static string SAY_MESSAGE_METHOD = "sayToMe";

	public static string GET_USER_ROOT_STAT = "getUserRootStat";

    public const string ADD_NEW_TARGET = "addNewTarget";
    public const string SET_TARGET_STATUS = "setTargetStatus";
	public const string START_TARGET_QUESTIONS = "startTargetQuestions";
    public const string GET_ROOT_BY_ID = "getRootById";
	public const string GET_ROOT_BY_NAME = "getRootByName";
    public const string GET_WORDS_INFO = "getWordsInfo";
    public const string DELETE_USER_WORDS = "delUserWords";
    public const string VALID_FRIEND_CANDIDATE = "isValidFriendCandidate";
    public static string SET_VCARD = "setVcard";
    public static string GET_VCARD = "getVcard";

	public static string GET_CONCLUSIONS = "getConclusions";
	public static string GET_ADVICES = "getAdvices";
	public static string GET_PROGNOSIS = "getPrognosis";
	/// <summary>
	/// A license failure on this method raises LicenseNo instead of starting the payment request.
	/// </summary>
	public static string GET_LECTURE_TEXT = "getLectureText";
	/// <summary>
	/// Sent to the DIALOG agent one second after a license failure, with the failed method's name
	/// as its argument.
	/// </summary>
	public static string PAY_PROCESS = "payProcess";

	public static string START_PLAY_LECTURE = "startPlayLecture";
	public static string STOP_PLAY_LECTURE = "stopPlayLecture";
	public static string SET_USER_GEOPOSITION = "setUserGeoPosition";
	public static string GET_USER_GEOPOSITION = "getUserGeoPosition";
	public static string GET_DISTANCE_BETWEEN_USERS = "getDistanceBetweenUsers";
	public static string GET_LECTURE = "startLecture";

}
