/*
 * Drives the bottom navigation bar of the 3D interface. Awake subscribes handlers to dispatcher
 * events, and the Menu_* methods switch the visible pages by broadcasting hide and show events,
 * each guarded by the shared timerWait debounce. Update counts down an idle timer. When it runs
 * out, the timer falls back to the cube view and marks the page not ready until a server round
 * trip succeeds. Update also animates a button that announces a friend coming online, driven by
 * ChatStatusChanged. JobResult handles server replies for friend search and for the readiness
 * probe, which LogOut reuses so that it logs out only after the server answers.
 */
using System;
using Caltevex;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class UIPage_3D_BottomMenu : MonoBehaviour
{

	/// <summary>
	/// Static copies of the two cube-group checkbox states, set to true in Awake and refreshed by
	/// OnValueChange.
	/// </summary>
	public static bool p12;
	public static bool p7;

	/// <summary>
	/// Idle countdown in seconds; when Update runs it down to zero the menu switches to the cube
	/// view and clears ready, and WakeUp resets it to 60.
	/// </summary>
	public static float timerNoWork = 0;

	/// <summary>
	/// True while the page counts as responsive; cleared on idle timeout and set again when the
	/// readiness probe reply arrives in JobResult. UIPage_3D_Cube shows its fader whenever this is
	/// false.
	/// </summary>
	public static bool ready;
	/// <summary>
	/// Keeps repeated key presses from sending more than one readiness probe while a reply is
	/// pending.
	/// </summary>
	public static bool sendReady = false;

	/// <summary>
	/// Debounce length in seconds, copied into timerWait after each menu switch.
	/// </summary>
	float timerSet = 1f; 

	public UIButton
		market_button,
		buttonFace,
		buttonCube,
		friend_messages_button;
	public RectTransform
		iconSelected,
		rect;
	public UIButton
		buttonFriends,
		buttonAdmin,
		set_3d_button,
		set_2d_button,
		chat_button,
		statistic_pie_graph_button,
		statistic_line_graph_button,
		targets_words_button,
		targets_roots_button,
		buttonRequestIn,
		buttonRequestOut,
		buttonConfirm,
		friend_online_button;
	public UICheckbox stupidSwitchs1;
	public UICheckbox stupidSwitchs2;
	UIWindow window;

	string status;
	UnityEngine.UI.GridLayoutGroup grid;
	/// <summary>
	/// Remaining debounce time; while it is above zero the menu switch methods return without doing
	/// anything.
	/// </summary>
	public float timerWait;

	public static void WakeUp (){
		timerNoWork = 60f;
	}

	// Use this for initialization
	void Awake ()
	{
		// The window's hide-end callback destroys this page, so hiding it removes the object for
		// good.
		window = transform.GetComponentInChildren<UIWindow> (); 
		window.callHideEnd = Remove;
		p12 = true;
		p7 = true;
		timerNoWork = 120f;
		ready = true;
		// The checkbox group starts hidden until a CubeGroupShow event arrives.
		CubeGroupHide ();
		EventDispatcher.Add (EventName.BottomMenuSelect, BottomMenuSelect);
		EventDispatcher.Add (EventName.BottomMenu, BottomMenu);
		EventDispatcher.Add (EventName.RefreshBottomMenu, RefreshBottomMenu);
		EventDispatcher.Add (EventName.FriendStatusChanged, FriendStatusChanged);
		EventDispatcher.Add (EventName.BottomMenuFaceButtonVisible, BottomMenuFaceButtonVisible);
		EventDispatcher.Add (EventName.BottomMenuFriends, BottomMenuFriends);
		EventDispatcher.Add (EventName.BottomMenuFriendMessages, BottomMenuFriendMessages);
		EventDispatcher.Add (EventName.BottomMenuMarketButtonVisible, BottomMenuMarketButtonVisible);
		EventDispatcher.Add (EventName.BottomMenuCubeButtonVisible, BottomMenuCubeButtonVisible);
		EventDispatcher.Add (EventName.CubeGroupShow, CubeGroupShow);
		EventDispatcher.Add (EventName.CubeGroupHide, CubeGroupHide);
		// CubeHide reuses the same handler, so hiding the cube also hides its checkboxes.
		EventDispatcher.Add(EventName.CubeHide,CubeGroupHide);
		EventDispatcher.Add (EventName.JobResult, JobResult);
		EventDispatcher.Add (EventName.BottomMenu3DButton, BottomMenu3DButton);
		EventDispatcher.Add (EventName.BottomMenu2DButton, BottomMenu2DButton);
		EventDispatcher.Add (EventName.BottomMenuStatisticPie, BottomMenuStatisticPie);
		EventDispatcher.Add (EventName.BottomMenuStatisticLine, BottomMenuStatisticLine);
		EventDispatcher.Add (EventName.BottomMenuTargetWords, BottomMenuTargetWords);
		EventDispatcher.Add (EventName.BottomMenuTargetRoots, BottomMenuTargetRoots);
		EventDispatcher.Add (EventName.BottomMenuTargetChat, BottomMenuTargetChat);
		// Removed again in Hide; the message opens the face chat with the system user.
		Messenger.AddListener("go_to_main_screen", GotoTargetChat);

		// Used by Update to size the bar rect to the buttons' preferred width.
		grid = window.GetComponentInChildren<UnityEngine.UI.GridLayoutGroup> ();
	}

	/// <summary>
	/// Moves the highlight icon onto the chosen button, first stopping a running lecture through a
	/// server request. A value outside the four cases leaves the icon on its previous parent,
	/// though it is still activated and reset.
	/// </summary>
	private void BottomMenuSelect (object[] args)
	{
		if (PlayerLecture.active) {
			PlayerLecture.active = false;
			EventDispatcher.SendEvent (EventName.Request, Agent.DIALOG, Method.STOP_PLAY_LECTURE, "{}");
		}
		EventDispatcher.SendEvent (EventName.ButtonBackHide);
		BottomMenuButton bmb = (BottomMenuButton)args [0];
		iconSelected.gameObject.SetActive (true);
		switch (bmb) {
		case BottomMenuButton.Market:
			iconSelected.transform.parent = market_button.skin.transform;
			break;
		case BottomMenuButton.Face:
			iconSelected.transform.parent = buttonFace.skin.transform;
			break;
		case BottomMenuButton.Cube:
			iconSelected.transform.parent = buttonCube.skin.transform;
			break;
		case BottomMenuButton.Friends:
			iconSelected.transform.parent = friend_messages_button.skin.transform;
			break;
		}
		// Zero offset and zero size delta place the icon relative to its new parent's anchors.
		iconSelected.anchoredPosition3D = Vector3.zero;
		iconSelected.sizeDelta = Vector2.zero;

	}

	void BottomMenuCubeButtonVisible (object[] args)
	{
	}
	

	void BottomMenuMarketButtonVisible (object[] args)
	{
	}
	
	void BottomMenuFaceButtonVisible (object[] args)
	{
	}
	
	void ShowMarketButton ()
	{

	}
	
	void BottomMenuFriendMessages (object[] args)
	{
		if (Chat.is_history_inited) {
		}
	}

	/// <summary>
	/// Each of these visibility handlers refreshes the friend-request badge, then shows or hides
	/// one button from the boolean in args[0].
	/// </summary>
	private void BottomMenuTargetWords (object[] args)
	{
		FriendStatusChanged ();
		targets_words_button.gameObject.SetActive ((bool)args [0]);
	}
	
	private void BottomMenuTargetRoots (object[] args)
	{
		FriendStatusChanged ();
		targets_roots_button.gameObject.SetActive ((bool)args [0]);
	}
	
	private void BottomMenuTargetChat (object[] args)
	{
		FriendStatusChanged ();
		chat_button.gameObject.SetActive ((bool)args [0]);
	}
	
	private void BottomMenu3DButton (object[] args)
	{
		FriendStatusChanged ();
		set_3d_button.gameObject.SetActive ((bool)args [0]);
	}
	
	private void BottomMenu2DButton (object[] args)
	{
		FriendStatusChanged ();
		set_2d_button.gameObject.SetActive ((bool)args [0]);
	}
	
	private void BottomMenuStatisticLine (object[] args)
	{
		FriendStatusChanged ();
		statistic_line_graph_button.gameObject.SetActive ((bool)args [0]);
	}
	
	private void BottomMenuStatisticPie (object[] args)
	{
		FriendStatusChanged ();
		statistic_pie_graph_button.gameObject.SetActive ((bool)args [0]);
	}
	
	/// <summary>
	/// Opens the window and, only on the first show after a login, runs the one-time session setup
	/// before selecting the face view.
	/// </summary>
	public void Show (object[] args)
	{
		FriendStatusChanged ();
		GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
		window.IsOpen (true, args);

		if (Login.from_login) {
			MainModel.instance.AllDataInit ();
			// Clearing the flag makes the rest of this block run once per login.
			Login.from_login = false;
			FileSaver.GetLocalDictionary ();
			FileSaver.GetUserDictionary ();
			MainController.UserInit ();
			// The per-user preference defaults to 1, so credentials go to the launcher unless the
			// offline notification setting was turned off.
			if (PlayerPrefs.GetInt(UserData.ownerUser.id + MainModel.SetupFlags.OFFLINE_NOTIFICATION.ToString(),1)==1) {
				LauncherConnector.instance.SendUserDataToLauncher (Login.login, Login.pass, Login.server);
			}
			// Subscribed here rather than in Awake, so friend status popups start only after login
			// setup.
			EventDispatcher.Add(EventName.ChatStatusChanged,ChatStatusChanged);
			MainController.SendVersionsToServer();
			if (MainModel.instance.market_model!=null) {
				if (MainModel.instance.market_model.inited) {
					EventDispatcher.SendEvent(EventName.UpdateMarketVisuals);
				}
			}
			EventDispatcher.SendEvent(EventName.StartGeoTrack);
			// Volume is the stored per-user integer, default 1, passed on as a float.
			EventDispatcher.SendEvent(EventName.SoundVolume,(float)PlayerPrefs.GetInt(UserData.ownerUser.id+"setup_sound",1));
		}
		Menu_Face ();
	}
	
	public void Hide (object[] args)
	{
		// Ignores the call unless args[0] names this GameObject, so a broadcast hide only closes
		// the matching page.
		if (args == null || args.Length == 0 || name != (string)args [0])
			return;
		
		Messenger.RemoveListener("go_to_main_screen",GotoTargetChat);
		window.IsOpen (false, args);
	}
	
	void Remove ()
	{
		Destroy (gameObject);
	}

	/// <summary>
	/// Hides the other views and, after 0.4 seconds, opens a chat with current_friend at the login
	/// server's domain.
	/// </summary>
	public void TestFadeOff(){
		EventDispatcher.SendEvent(EventName.WindowHide);
		EventDispatcher.SendEvent(EventName.Window3DHide);
		EventDispatcher.SendEvent(EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent(EventName.FaceHide);
		EventDispatcher.SendEvent(EventName.CubeHide);
		StartCoroutine (ShowChatWithFriend ());
	}

	IEnumerator ShowChatWithFriend(){
		yield return new WaitForSeconds (0.4f);
		MainController.dialog_controller.GotoChatWithUser(current_friend+"@"+Login.server,false);
	}

	/// <summary>
	/// Runs when the fade-out finishes. If current_friend is still listed and online, the button
	/// takes the latest next_selected_friend name, which becomes current, and fades back in;
	/// otherwise current_friend is cleared.
	/// </summary>
	void CheckFriendActivity(){
		if (Chat.listUsers.ContainsKey (current_friend)) {
			if (Chat.listUsers [current_friend].statusID == ChatUsers.USER_ONLINE) {
				fade_on_animation = true;
				friend_online_button.text = next_selected_friend;
				current_friend = next_selected_friend;
			} else {
				current_friend = string.Empty;
			}
		} else {
			current_friend = string.Empty;
		}
	}

	string current_friend = string.Empty;
	string next_selected_friend = string.Empty;
	/// <summary>
	/// Decides how the online-friend button reacts to a roster change, skipping the event when the
	/// per-user online notification preference is 0, for system users and for the owner. Example:
	/// with no current friend, A coming online shows A; while A is shown, A going offline fades the
	/// button out and clears it; B changing status while A is shown starts a fade-out, after which
	/// CheckFriendActivity picks what to show.
	/// </summary>
	void ChatStatusChanged(object[] args){
		if (PlayerPrefs.GetInt(UserData.ownerUser.id + MainModel.SetupFlags.ONLINE_NOTIFICATION.ToString(),1)==0){
			return;
		}
		DC_UserRoster user =  (DC_UserRoster)args[0];
		if (user.jid.IndexOf ("system") > -1 || user.jid==UserData.ownerUser.id) {
			return;
		}
		next_selected_friend = user.name;
		if (next_selected_friend == current_friend) {
			switch (user.statusID) {
			case ChatUsers.USER_ONLINE:
				break;
			case ChatUsers.USER_OFFLINE:
				fade_on_animation = false;
				fade_off_animation = true;
				current_friend = string.Empty;
				break;
			}
		} else {
			if (current_friend == string.Empty) {
				switch (user.statusID) {
				case ChatUsers.USER_ONLINE:
					current_friend = user.name;
					friend_online_button.text = current_friend;
					fade_off_animation = false;
					fade_on_animation = true;
					break;
				}
			} else {
				fade_on_animation = false;
				fade_off_animation = true;
			}
		}
	}

	/// <summary>
	/// Animation flags that Update advances one step per frame.
	/// </summary>
	bool fade_off_animation = false;
	bool fade_on_animation = false;
	void Update ()
	{
		// Width follows the grid's content minus 20, so a preferred width of 500 gives 480; height
		// is fixed at 100.
		rect.sizeDelta =new Vector2 (grid.preferredWidth - 20, 100);

		// Fade-in: alpha rises 0.1 per frame and the button slides up 3 units per frame until y
		// reaches -22, which takes 16 frames from -70; the first checkbox's skin is hidden
		// meanwhile.
		if (fade_on_animation) {
			stupidSwitchs1.skin.gameObject.SetActive(false);
			if (friend_online_button.GetComponent<CanvasGroup>().alpha<1) {
				friend_online_button.GetComponent<CanvasGroup>().alpha+=0.1f;
			}
		if (friend_online_button.GetComponent<RectTransform>().anchoredPosition.y<-22f) {
			friend_online_button.GetComponent<RectTransform>().anchoredPosition =
				new Vector2(friend_online_button.GetComponent<RectTransform>().anchoredPosition.x,
				            friend_online_button.GetComponent<RectTransform>().anchoredPosition.y+3);

		} else {
			fade_on_animation = false;
		}
		}

		// Fade-out mirrors the fade-in down to y -70, then restores the checkbox skin and lets
		// CheckFriendActivity decide whether to show the next friend.
		if (fade_off_animation) {
			if (friend_online_button.GetComponent<CanvasGroup>().alpha>0) {
				friend_online_button.GetComponent<CanvasGroup>().alpha-=0.1f;
			}
			if (friend_online_button.GetComponent<RectTransform>().anchoredPosition.y>-70f) {
				friend_online_button.GetComponent<RectTransform>().anchoredPosition =
					new Vector2(friend_online_button.GetComponent<RectTransform>().anchoredPosition.x,
					            friend_online_button.GetComponent<RectTransform>().anchoredPosition.y-3);
			} else {
				stupidSwitchs1.skin.gameObject.SetActive(true);
				fade_off_animation = false;
				CheckFriendActivity();
			}
		}

		if (timerWait > 0) {
			timerWait -= Time.deltaTime;
		}
		
		// When the idle countdown crosses zero, timerWait is cleared first so the debounce cannot
		// block the forced switch to the cube view.
		if (timerNoWork > 0) {
			timerNoWork -= Time.deltaTime;
			if (timerNoWork <= 0) {
				timerWait = 0;
				Menu_Cube ();
				ready = false;
			}
		}

		// Once ready again after a timeout, the countdown restarts at 60 seconds.
		if (ready) {
			if (timerNoWork <= 0) {
				WakeUp ();
			}
		}
		// Any key while ready restarts the idle countdown; while not ready it shows a status
		// message and sends one readiness probe, whose reply in JobResult restores ready.
		if (Input.anyKey) {
			if (ready) {
				WakeUp ();
			} else {
				if (!sendReady) {
					sendReady=true;
					EventDispatcher.SendEvent(EventName.PageDescShow,"ПРОВЕРКА СВЯЗИ С НЕЙРОНАМИ","СВЯЗЬ НАРУШЕНА, Я ВОССТАНАВЛИВАЮСЬ");
					EventDispatcher.SendEvent (EventName.Request, Agent.NODE_JS_AGENT, Method.GET_LEMMAS_SYN_GROUPS, "{}");
				}
			}
		}
	}

	void CubeGroupShow ()
	{
		stupidSwitchs1.gameObject.SetActive (true);
		stupidSwitchs2.gameObject.SetActive (true);
	}
	
	void CubeGroupHide ()
	{
		stupidSwitchs1.gameObject.SetActive (false);
		stupidSwitchs2.gameObject.SetActive (false);
		
	}

	/// <summary>
	/// Routes a menu name from args[0] to its view; unknown names and calls during the debounce are
	/// ignored.
	/// </summary>
	void BottomMenu (object[] args)
	{
		RomanStaticInfo.ErrorLog ("BottomMenu timer " + timerWait);
		if (timerWait > 0)
			return;
		string value = (string)args [0];
		switch (value) {
		case "Cube":
			Menu_Cube ();
			timerWait = timerSet;
			break;
		case "Face":
			Menu_Face ();
			timerWait = timerSet;
			break;
		case "Friends":
			Menu_Friends ();
			timerWait = timerSet;
			break;
		case "Jarvis":
			Menu_Jarvis ();
			timerWait = timerSet;
			break;
		}
	}

	public void SetTargetsRootMode ()
	{
		EventDispatcher.SendEvent (EventName.SetTargetsRootsMode);
	}
	
	
	public void SetTargetsWordsMode ()
	{
		EventDispatcher.SendEvent (EventName.SetTargetsWordsMode);
	}

	public void SetWindow3DMode ()
	{
		MainController.SetWindow3DMode ();
	}
	
	public void SetWindow2DMode ()
	{
		MainController.SetWindow2DMode ();
	}

	public void StatisticShowPieGraph ()
	{
		MainController.stat_controller.ShowStatisticInfo ();
	}
	
	/// <summary>
	/// The analytics event is sent even when the debounce rejects the click.
	/// </summary>
	public void ShowFriendMessages ()
	{
		GoogleAnalyticEvent.SendEvent(new object[]{"Button","Click","Friends"});
		if (timerWait > 0)
			return;
		EventDispatcher.SendEvent (EventName.BottomMenuSelect, BottomMenuButton.Friends);
		
		status = "Friends";
		EventDispatcher.SendEvent (EventName.UpdateFriends);
		EventDispatcher.SendEvent (EventName.BottomMenuFriendMessages, false);
		MainController.Show_FriendMessages ();
		timerWait = timerSet;
	}
	
	public void TargetChatBegin ()
	{
		EventDispatcher.SendEvent (EventName.TargetChatBegin);
		
	}
	
	public void StatisticShowLineGraph ()
	{
		MainController.stat_controller.ShowLineStatisticInfo ();
	}
	
	/// <summary>
	/// Also called from Update on idle timeout, after timerWait has been cleared.
	/// </summary>
	public void Menu_Cube ()
	{
		GoogleAnalyticEvent.SendEvent(new object[]{"Button","Click","Cube"});
		if (timerWait > 0)
			return;
		EventDispatcher.SendEvent (EventName.BottomMenuSelect, BottomMenuButton.Cube);
		status = "Cube";
		FriendStatusChanged ();
		MainController.Show_MainCube ();
		timerWait = timerSet;
	}

	/// <summary>
	/// Does nothing until the market model reports that it is initialised.
	/// </summary>
	public void OpenMarket(){
		GoogleAnalyticEvent.SendEvent(new object[]{"Button","Click","Market"});
		if (MainModel.instance.market_model.inited) {
			EventDispatcher.SendEvent (EventName.BottomMenuSelect, BottomMenuButton.Market);
			MainController.ShowMarket();
		}
	}
	
	/// <summary>
	/// Also runs on the "go_to_main_screen" message. Shows the face and dialog pages with the
	/// system user as chat partner, then starts the chat after a one second delay.
	/// </summary>
	public void GotoTargetChat ()
	{
		if (timerWait > 0)
			return;
		EventDispatcher.SendEvent (EventName.ButtonBackHide);
		status = "Face";
		EventDispatcher.SendEvent (EventName.BottomMenuFriendMessages, true);
		MainController.ClearStatisticModel ();
		EventDispatcher.SendEvent (EventName.WindowHide);
		EventDispatcher.SendEvent (EventName.Window3DHide);
		EventDispatcher.SendEvent (EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent (EventName.SplitterSetIndex, 0);
		EventDispatcher.SendEvent (EventName.SplitterOff);
		EventDispatcher.SendEvent (EventName.FaceShow);
		EventDispatcher.SendEvent (EventName.CubeHide);
		EventDispatcher.SendEvent (EventName.Window3DShow, "Page_3D_Face", 0.5f);
		EventDispatcher.SendEvent (EventName.WindowShow, "Page_Dialog", 0.5f);
		EventDispatcher.SendEvent (EventName.ChatUserSet, UserData.GetFriendByName ("system"));
		timerWait = timerSet;
		StartCoroutine (SendStartTargetChatCommand ());
	}

	IEnumerator SendStartTargetChatCommand(){
		yield return new WaitForSeconds(1f);
		MainModel.instance.SendStartChat();
	}
	
	/// <summary>
	/// Called at the end of every Show, so the face view is selected whenever the page opens.
	/// </summary>
	public void Menu_Face ()
	{
		GoogleAnalyticEvent.SendEvent(new object[]{"Button","Click","Face"});
		RomanStaticInfo.ErrorLog ("Menu_Face " + timerWait);
		if (timerWait > 0)
			return;
		EventDispatcher.SendEvent (EventName.BottomMenuSelect, BottomMenuButton.Face);
		status = "Face";
		FriendStatusChanged ();
		MainController.dialog_controller.GotoFaceDialog ();
		timerWait = timerSet;
	}
	
	/// <summary>
	/// Shows the groups cube and puts CIGroups into Find mode; unlike Menu_Cube it sends no
	/// BottomMenuSelect, so the highlight icon stays where it was.
	/// </summary>
	public void Menu_Friends ()
	{
		if (timerWait > 0)
			return;

		status = "Friends";
		FriendStatusChanged ();
		EventDispatcher.SendEvent (EventName.BottomMenuFriendMessages, true);
		MainController.ClearStatisticModel ();
		EventDispatcher.SendEvent (EventName.WindowHide);
		EventDispatcher.SendEvent (EventName.Window3DHide);
		EventDispatcher.SendEvent (EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent (EventName.SplitterSetIndex, 0);
		EventDispatcher.SendEvent (EventName.SplitterOff);
		EventDispatcher.SendEvent (EventName.FaceHide);
		EventDispatcher.SendEvent (EventName.CubeShow);
		EventDispatcher.SendEvent (EventName.CubeInterfaceShow, "Cube Groups", 0.5f);
		EventDispatcher.SendEvent (EventName.Window3DShow, "Page_3D_Groups", 0.5f);
		CIGroups.mode = CIGroupsMode.Find;
		timerWait = timerSet;
	}
	
	public void Menu_Jarvis ()
	{
		if (timerWait > 0)
			return;
		status = "Jarvis";
		FriendStatusChanged ();
		timerWait = timerSet;
		EventDispatcher.SendEvent (EventName.WindowHide);
		EventDispatcher.SendEvent (EventName.Window3DHide);
		EventDispatcher.SendEvent (EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent (EventName.FaceHide);
		EventDispatcher.SendEvent (EventName.CubeHide);
		EventDispatcher.SendEvent (EventName.Window3DShow, "Page_3D_Jarvis", 0.5f);
	}

	/// <summary>
	/// Shows the target list with the splitter on at index 2, whereas Menu_Friends and
	/// GotoTargetChat use index 0 with the splitter off.
	/// </summary>
	public void Menu_Targets ()
	{
		if (timerWait > 0)
			return;
		status = "Targets";
		EventDispatcher.SendEvent (EventName.BottomMenuFriendMessages, true);
		EventDispatcher.SendEvent (EventName.WindowHide);
		EventDispatcher.SendEvent (EventName.Window3DHide);
		EventDispatcher.SendEvent (EventName.CubeInterfaceHide);
		EventDispatcher.SendEvent (EventName.SplitterSetIndex, 2);
		EventDispatcher.SendEvent (EventName.SplitterOn);
		EventDispatcher.SendEvent (EventName.FaceShow);
		EventDispatcher.SendEvent (EventName.CubeHide);
		EventDispatcher.SendEvent (EventName.WindowShow, "Page_TargetList", 0.5f);
		timerWait = timerSet;
	}
	
	void RefreshBottomMenu ()
	{
	}

	/// <summary>
	/// Updates the friends badge only while status is Cube or Face: it shows the count of incoming
	/// friend requests, or stays blank when there are none. It also hides the request and confirm
	/// buttons.
	/// </summary>
	void FriendStatusChanged ()
	{
		if (status == "Cube" || status == "Face") {
			int num_directfriends = 0;
			num_directfriends += UserData.GetUsersByStatus (UserStatus.Request_In).Count;
			if (num_directfriends > 0)
				buttonFriends.text = num_directfriends.ToString ();
			else
				buttonFriends.text = string.Empty;

			buttonRequestIn.gameObject.SetActive (false);
			buttonRequestOut.gameObject.SetActive (false);
			buttonConfirm.gameObject.SetActive (false);
		}
	}

	void BottomMenuFriends (object[] args)
	{
	}

	public void RosterPage ()
	{
		EventDispatcher.SendEvent (EventName.WindowHide);
		EventDispatcher.SendEvent (EventName.WindowShow, "Page_Roster", 0.5f);
	}
	
	/// <summary>
	/// Copies both checkbox states into the statics, drops the selected group and announces the
	/// change.
	/// </summary>
	void OnValueChange ()
	{
		p12 = stupidSwitchs1.check;
		p7 = stupidSwitchs2.check;
		UserData.selectedGroup = null;
		EventDispatcher.SendEvent (EventName.StupidSwitchsChanged);
	}

	/// <summary>
	/// Handles server job replies. A friend search reply is decoded and merged into allFriends,
	/// with direct friends marked side 1 and mirror friends side 2, then shown in the six-friends
	/// cube interface; a parse failure is only logged. The readiness probe reply restores ready
	/// and, if a logout is pending, finishes it.
	/// </summary>
	void JobResult(object[] args){
		DC_Job job = (DC_Job)args[0];
		if (job.method.agentName == Agent.LICENSE_AGENT) {
			if (job.method.name == Method.SEARCH_FOR_FRIENDS) {
				// Loading is hidden before parsing, so it goes away even when the reply fails to
				// parse.
				EventDispatcher.SendEvent(EventName.LoadingHide);
				string result = Caltevex.Lib.DecodeJsonString (job.result);

				try{
					DC_SearchForFriends currentDatacontract = DataClass.ToObject<SearchFriendsWrapper> (result).response;
					currentDatacontract.allFriends = new List<DC_UserData>();

					foreach (DC_UserData p in currentDatacontract.directFriends) {
						p.side=1;
						currentDatacontract.allFriends.Add(p);
					}
					foreach (DC_UserData p in currentDatacontract.mirrorFriends) {
						p.side=2;
						currentDatacontract.allFriends.Add(p);
					}
					CISixFriends.data = currentDatacontract;
					EventDispatcher.SendEvent (EventName.WindowHide);
					EventDispatcher.SendEvent (EventName.Window3DHide);
					EventDispatcher.SendEvent (EventName.SplitterSetIndex, 0);
					EventDispatcher.SendEvent (EventName.SplitterOff);
					EventDispatcher.SendEvent (EventName.CubeShow);
					EventDispatcher.SendEvent (EventName.CubeInterfaceHide);
					EventDispatcher.SendEvent (EventName.CubeInterfaceShow, "Cube Six Friends", 0.5f);
				}catch(Exception e){
					DebugLog.Write(DebugLogType.Error,e.Message);
				}
			}
		}

		if (job.method.agentName==Agent.NODE_JS_AGENT&&job.method.name==Method.GET_LEMMAS_SYN_GROUPS){
			ready = true;
			sendReady = false;
			EventDispatcher.SendEvent(EventName.PageDescHide);
			if (tryLogOut)
				StartCoroutine(LateLogout());
		}
	}

	/// <summary>
	/// Set by LogOut so that the next probe reply in JobResult continues into LateLogout.
	/// </summary>
	bool tryLogOut;

	/// <summary>
	/// The logout itself waits for the probe reply; if no reply arrives, it does not happen.
	/// </summary>
	public void LogOut(){
		tryLogOut = true;
		EventDispatcher.SendEvent(EventName.LoadingShow);
		EventDispatcher.SendEvent (EventName.Request, Agent.NODE_JS_AGENT, Method.GET_LEMMAS_SYN_GROUPS, "{}");
	}

	/// <summary>
	/// Turns off auto-connect, sends the push logout, then after one second broadcasts LogOut and
	/// tells the launcher.
	/// </summary>
	IEnumerator LateLogout(){
		PlayerPrefs.SetInt("login_autoConnect",0);
		MainModel.instance.push_model.SendLogout ();
		yield return new WaitForSeconds(1f);
		EventDispatcher.SendEvent(EventName.LogOut);
		LauncherConnector.instance.SendLogOut ();
	}
}
