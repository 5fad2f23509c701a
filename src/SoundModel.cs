/*
 * Lists the sound effect names as string constants, one per UI event such as clicks, messages,
 * window and cube transitions, login and voice recording, so callers can pass a name without
 * repeating the literal.
 */
using UnityEngine;

public class SoundModel : MonoBehaviour {
	
	
	public const string INTRO_SOUND = "Intro";
	public const string CLICK = "Click";
	public const string INCOME_MESSAGE = "IncomeMessage";
	public const string OUT_MESSAGE = "OutMessage"; 
	public const string POPUP_ALERT = "PopupAlert";			
	public const string WIN_OPEN = "WinOpen";
	public const string WIN_CLOSE = "WinClose";
	public const string CUBE_SHOW = "CubeShow";
	public const string CUBE_HIDE = "CubeHide";
	public const string REQUEST_COMPLETE = "RequestComplete";
	public const string CUBE_ROTATION = "CubeRotation";
	public const string LOADING = "Loading";	
	public const string LOGIN = "Login";	
	public const string LOGOUT = "LogOut";	
	public const string START_RECORD_VOICE = "StartRecordVoice";
	public const string TYPING = "Typing";
	public const string SLIDE_BUTTON = "SlideButton";
	public const string FRIEND_ACCEPT = "FriendAccept";
	public const string REGISTRATION = "Registration";

	
}
