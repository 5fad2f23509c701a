/* ------------------------------------------
 * Представление: Информация о пользователе
 * ------------------------------------------ */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using Caltevex;
using DG.Tweening;

public class UIPage_FriendInfo : MonoBehaviour {
	/// <summary>
	/// Static, so the selected friend survives this page being destroyed and recreated; SetFriend
	/// rewrites it whenever the page moves to another user.
	/// </summary>
	private static DC_User _current_friend;
	public static DC_User currentFriend {
		set { _current_friend = value; }
		get { return _current_friend; }
	}
	/// <summary>
	/// Static copy of the browsing position; Show hands it back through FriendInfoListUsers so a
	/// reopened page starts on the same user.
	/// </summary>
	private static int currentIndex;
	public static List<DC_User> listUsers;	// Листаемый список
	public string title;
	public GameObject big_avatar_container;
	public Image big_avatar;
	public GameObject contentNoFriend;
	public GameObject contentMyFriend;
	public Image avatar_image;
	public UILabel labelFullName;
	public UILabel labelAge;
	public UILabel labelCoords;
	public UILabel labelAdress;
	public UILabel labelWords;
	public UILabel labelGroup;
	public UIButton buttonSelect;
	public UIButton buttonRemove;
	public UIButton buttonChat;
	
	private UIWindow window;
	private DC_User user;
	private DC_Group group;
	private DC_SearchForFriends data;
	private DC_Receive_GetRootsData userData;
	private List<DC_UserStatisticItem> userStatistics;
	private Texture2D avatar_texture;
	private Sprite avatar_sprite;	
	/// <summary>
	/// Instance cursor into listUsers that Prev and Next move; each move is mirrored into the
	/// static currentIndex.
	/// </summary>
	private int index;
	/// <summary>
	/// Set in Show and cleared in Hide; FriendInfoListUsers only fills the page while this is true.
	/// </summary>
	private bool active;

	/// <summary>
	/// Wires the page to the dispatcher and to its window: when the window's hide completes, it
	/// calls Remove, which destroys this page object.
	/// </summary>
	void Awake() {
		window = transform.GetComponentInChildren<UIWindow>();
		window.callHideEnd = Remove;
		EventDispatcher.Add(EventName.FriendInfoListUsers, FriendInfoListUsers);
		EventDispatcher.Add(EventName.RosterUserRemoved, RosterUserRemoved);
		EventDispatcher.Add(EventName.CubeItemAim, CheckButtonSelect);
		EventDispatcher.Add(EventName.FriendStatusChanged, CheckButtonSelect);
		EventDispatcher.Add(EventName.JobResult, JobResult);
		
		// Initial caption only; CheckButtonSelect later replaces it based on the friend's status.
		if(CIGroups.mode == CIGroupsMode.View){
			buttonRemove.text = "Удалить из друзей";
		}
		else{
			buttonRemove.text = "Отменить заявку";
		}
		
		Chat.currentUser = null;
	}

	/// <summary>
	/// Stretches the page over its parent, opens the window, then replays the stored list and
	/// index.
	/// </summary>
	public void Show(object[] args) {
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		window.IsOpen(true, args);
		EventDispatcher.SendEvent(EventName.SplitterSetIndex, 1);
		EventDispatcher.SendEvent(EventName.SplitterOn);
		RomanStaticInfo.Log("Current Friend " + currentFriend);
		// Must be set before the event below, otherwise FriendInfoListUsers would store the list
		// but skip SetFriend.
		active = true;
		EventDispatcher.SendEvent(EventName.FriendInfoListUsers, listUsers, currentIndex);
		CheckButtonSelect();
	}

	/// <summary>
	/// Fills the page for one user. If no personal data is cached, it only requests it; JobResult
	/// stores the reply and calls this method again, which then takes the display branch.
	/// </summary>
	private void SetFriend(DC_User user) {
		ClearFields();
		currentFriend = user;
		contentNoFriend.gameObject.SetActive(currentFriend.info.status != UserStatus.Friend);
		contentMyFriend.gameObject.SetActive(currentFriend.info.status == UserStatus.Friend);
		EventDispatcher.SendEvent(EventName.Page3DTitleShow, currentFriend.name);
		if(currentFriend.group != null){
			labelGroup.text = currentFriend.group.group;
			labelGroup.icon = Resources.Load<Sprite>("New UI/Icons/Icon Group " + currentFriend.group.id);
		} else {
			labelGroup.text = string.Empty;
			labelGroup.icon = null;
		}
		
		if(currentFriend.data == null){
			string json = "{\"login\":\"" + currentFriend.name + "\"}";
			EventDispatcher.SendEvent(EventName.Request, Agent.NODE_JS_AGENT, Method.GET_SIMPLE_USER_INFO, json);
		} else {
			labelFullName.text = currentFriend.data.username;
			DateTime birthday;
			// If the text does not match the format, TryParseExact leaves birthday at DateTime's
			// default value.
			DateTime.TryParseExact(currentFriend.data.birthday,"yyyy-MM-dd hh:mm:ss",CultureInfo.InvariantCulture,DateTimeStyles.None,out birthday);
			int age;
			if(DateTime.Now.Month >= birthday.Month && DateTime.Now.Day >= birthday.Day){
				age = DateTime.Now.Year - birthday.Year;
			}
			else{
				age = DateTime.Now.Year - birthday.Year - 1;
			}
			labelAge.text = birthday.Day + "." + birthday.Month + "." + birthday.Year;
			labelAdress.text = currentFriend.data.country + ", " + currentFriend.data.city;
			// 500 roots or fewer gets the first label, so 500 shows "Новичок" and 501 shows
			// "Резидент".
			if(currentFriend.data.cntRoots <= 500){
				labelWords.text = "Новичок (" + UserData.GetRatingString(currentFriend.data.cntRoots) + ")";
			}
			else{
				labelWords.text = "Резидент (" + UserData.GetRatingString(currentFriend.data.cntRoots) + ")";
			}
			
			// Cached data is used for one display only, so the next SetFriend for this user sends
			// a new info request.
			currentFriend.data = null;
		}

		// Настройка кнопки
		CheckButtonSelect();
		
		UserData.LoadAvatar(currentFriend.name, avatar_image);
	}
	
	/// <summary>
	/// Derives button visibility from the friend's status. The remove button is hidden for None and
	/// Remove. The select button is hidden for Friend and Request_Out. NoActive overrides both and
	/// shows only the chat button.
	/// </summary>
	private void CheckButtonSelect(){
		if (currentFriend == null)
			return;
		DebugLog.Write("Current Friend: " + currentFriend.name + " " + currentFriend.info.status);
		UserData.LoadAvatar(currentFriend.name, avatar_image);
		if(currentFriend.info.status == UserStatus.Friend)
			buttonRemove.text = "Удалить из друзей";
		else buttonRemove.text = "Отменить заявку";
		contentNoFriend.gameObject.SetActive(currentFriend.info.status != UserStatus.Friend);
		contentMyFriend.gameObject.SetActive(currentFriend.info.status == UserStatus.Friend);
		buttonRemove.gameObject.SetActive(currentFriend.info.status != UserStatus.None && currentFriend.info.status != UserStatus.Remove);
		buttonSelect.gameObject.SetActive(currentFriend.info.status != UserStatus.Friend && currentFriend.info.status != UserStatus.Request_Out);
		if(currentFriend.info.status == UserStatus.NoActive){
			buttonSelect.gameObject.SetActive(false);
			buttonRemove.gameObject.SetActive(false);
			buttonChat.gameObject.SetActive(true);
		}
		
		if (currentFriend != null)
			EventDispatcher.SendEvent(EventName.CheckUserActivity, currentFriend.name);
		else EventDispatcher.SendEvent(EventName.CheckUserActivity, null);
	}
	
	public void AddFriend(){
		UserData.AddToFriend(currentFriend.id, UIPage_FindFriends.groupID);
	}
	
	public void FriendRemove(){
		UserData.RemoveFriend(currentFriend.id, true);
	}

	/// <summary>
	/// Expects args[0] as the user list and an optional args[1] as the start index, clamped into
	/// range. With three users, index 5 becomes 2 and index -1 becomes 0.
	/// </summary>
	private void FriendInfoListUsers(object[] args) {
		listUsers = (List<DC_User>)args[0];
		index = 0;
		if(args.Length > 1)
			index = (int)args[1];
		if(index < 0)
			index = 0;
		if(listUsers != null && index >= listUsers.Count)
			index = listUsers.Count - 1;
		currentIndex = index;
		if(listUsers != null && active)
			SetFriend(listUsers[index]);
	}
	
	/// <summary>
	/// Reacts only when the removed user is the one on screen. An emptied list closes the window
	/// and switches the bottom menu; otherwise the page advances with Next.
	/// </summary>
	private void RosterUserRemoved(object[] args){
		DC_User user = (DC_User)args[0];
		if(currentFriend == null || currentFriend.id != user.id) return;
		listUsers.Remove(currentFriend);
		if (listUsers.Count == 0) {
			EventDispatcher.SendEvent(EventName.WindowHide);
			EventDispatcher.SendEvent(EventName.BottomMenu, "Face");
		}else Next();
	}
	
	/// <summary>
	/// Handles two reply types: a big-avatar reply, and the personal-info reply that completes
	/// SetFriend's request.
	/// </summary>
	private void JobResult(object[] args) {
		DC_Job job = (DC_Job)args[0];
		
		if(job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_BIG_AVATAR) {
			string responseText = Lib.DecodeJsonString(job.result);
			UserAvatarServerResponse serverResponse = DataClass.ToObject<UserAvatarServerResponse>(responseText);
			ShowBigAvatar(serverResponse.response);
		}
		
		if(job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_SIMPLE_USER_INFO) {
			string responseText = Lib.DecodeJsonString(job.result);
			// Replies that do not mention the friend now on screen are ignored, so a late reply
			// for a previous user does not overwrite the page.
			if(!responseText.Contains(currentFriend.name)) return;
			// An extra event argument makes the page store placeholder data and show the
			// loading-error message instead of parsing the reply.
			if(args.Length > 1){
				string arg = Lib.DecodeJsonString(job.method.args[0].value);
				// Recovers the login from the request body built in SetFriend, {"login":"name"},
				// by cutting the 10-character prefix {"login":" and the 2-character suffix "}.
				string name = arg.Substring(10, arg.Length - 12);
				DC_UserData userData = new DC_UserData();
				userData.username = name;
				userData.birthday = "Error";
				
				currentFriend.data = userData;
				EventDispatcher.SendEvent(EventName.LoadingErrorShow, "Нет персональных данных по юзеру\n" + name);
				
				SetFriend(currentFriend);
			}
			else{
				DC_UserData userData = DataClass.ToObject<UserDataWrapper>(responseText).response;
				// Stores the data on the matching friend record, merging into existing data if
				// present; the page redraws only if that record is the current friend.
				DC_User user = UserData.GetFriendByName(userData.username);
				if(user.data == null) user.data = userData;
				else user.data.SetData(userData);
				if(user.id == currentFriend.id)
					SetFriend(currentFriend);
			}
		}
	}

	private void ClearFields() {
		labelFullName.text = string.Empty;
		labelAge.text = string.Empty;
		labelAdress.text = string.Empty;
		labelGroup.text = string.Empty;
		labelWords.text = string.Empty;
		labelCoords.text = string.Empty;
	}

	/// <summary>
	/// Wraps around the list: with three users, Prev from index 0 goes to 2, and Next from 2 goes
	/// to 0.
	/// </summary>
	public void Prev() {
		index--;
		if(index < 0)
			index = listUsers.Count - 1;
		currentIndex = index;
		SetFriend(listUsers[index]);
	}

	public void Next() {
		index++;
		if(index >= listUsers.Count)
			index = 0;
		currentIndex = index;
		SetFriend(listUsers[index]);
	}

	public void Hide(object[] args) {
		active = false;
		EventDispatcher.SendEvent(EventName.OffUserActivityIcon);
		EventDispatcher.SendEvent(EventName.Page3DTitleHide);
		window.IsOpen(false, args);
	}

	private void Remove() {
		Destroy(gameObject);
	}

	/// <summary>
	/// Uses the id part before '@', so "user42@server" yields "user42".
	/// </summary>
	public void ShowFriendFullStatistic() {
		MainModel.instance.stat_model.friend_name = currentFriend.id.Split('@')[0];
		MainController.stat_controller.ShowFriendStatisticList();
	}

	public void GetFriendStatistic() {
		if(currentFriend.group != null){
			MainModel.instance.selected_user_group_id = currentFriend.group.id;
		}
		MainController.stat_controller.GoToFriendCompareStatistic(currentFriend.name);
	}

	public void FriendChat() {
		MainController.dialog_controller.GotoChatWithUser(currentFriend.id, false);
	}

	/// <summary>
	/// Uses the sprite cached on the friend record in MainModel when one exists. Otherwise it shows
	/// the loading indicator and queues a GET_BIG_AVATAR request; its reply arrives in JobResult
	/// and ends in ShowBigAvatar(string).
	/// </summary>
	public void GetBigAvatar() {
		string friend_id = currentFriend.id.Split('@')[0];
		string arg = "{\"username\":\"" + friend_id + "\"}";
		
		if(MainModel.instance.friends.ContainsKey(currentFriend.id)){
			if(MainModel.instance.friends[currentFriend.id].user_info.big_avatar != null && MainModel.instance.friends[currentFriend.id].user_info.big_avatar.sprite != null) {
				ShowBigAvatar(MainModel.instance.friends[currentFriend.id].user_info.big_avatar.sprite);
			}
			else{
				EventDispatcher.SendEvent(EventName.LoadingShow);
				QueueServerRequestData request = new QueueServerRequestData();
				request.queueAgent = Agent.NODE_JS_AGENT;
				request.queueMethod = Method.GET_BIG_AVATAR;
				request.queueKey = arg;
				request.timeout = 0.1f;
				MainModel.instance.AddQueueRequest(request);
			}
			
		}
		else{
			EventDispatcher.SendEvent(EventName.LoadingShow);
			QueueServerRequestData request = new QueueServerRequestData();
			request.queueAgent = Agent.NODE_JS_AGENT;
			request.queueMethod = Method.GET_BIG_AVATAR;
			request.queueKey = arg;
			request.timeout = 0.1f;
			MainModel.instance.AddQueueRequest(request);
		}
	}
	
	/// <summary>
	/// Fits the image into the page with a 10-unit margin. Width is checked first: on a 410-wide
	/// page, an 800x600 image becomes 400x300. Failing that, an image taller than the page height
	/// minus 10 keeps its aspect ratio against that height; a smaller image keeps its own pixel
	/// size.
	/// </summary>
	private void ShowBigAvatar(Sprite spr){
		big_avatar_container.gameObject.SetActive(true);
		float size = 0f;
		big_avatar.sprite = spr;
		if(spr.texture.width > GetComponent<RectTransform>().rect.width - 10){
			size = (float)spr.texture.height / (float)spr.texture.width;
			big_avatar.GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().rect.width - 10, (GetComponent<RectTransform>().rect.width - 10) * size);
		}
		else if(spr.texture.height > GetComponent<RectTransform>().rect.height - 10){
			size = (float)spr.texture.width / (float)spr.texture.height;
			big_avatar.GetComponent<RectTransform>().sizeDelta = new Vector2((GetComponent<RectTransform>().rect.height - 10) * size, GetComponent<RectTransform>().rect.height);
		}
		else{
			big_avatar.GetComponent<RectTransform>().sizeDelta = new Vector2(spr.texture.width, spr.texture.height);
		}
		EventDispatcher.SendEvent(EventName.LoadingHide);
	}

	/// <summary>
	/// The reply string is base64 image data; an empty string falls back to the friend's small
	/// avatar bytes. With neither, the method only hides the loading indicator.
	/// </summary>
	private void ShowBigAvatar(string data) {		
		Texture2D texture = new Texture2D(50, 50);
		
		if(data != string.Empty) {			
			CustomImage tempImage = new CustomImage(50f, 50f);
			tempImage.image_bytes = Convert.FromBase64String(data);
			// LoadImage replaces the placeholder 50x50 size with the decoded image's dimensions,
			// so the sizing below uses the real size.
			texture.LoadImage(tempImage.image_bytes);
		}
		else if(currentFriend.avatar != null && currentFriend.avatar.image_bytes != null) {
			texture.LoadImage(currentFriend.avatar.image_bytes);
		}
		else{
			EventDispatcher.SendEvent(EventName.LoadingHide);
			return;
		}
		
		big_avatar_container.gameObject.SetActive(true);
		
		// Pivot (0,1) anchors the sprite at its top-left corner.
		big_avatar.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 1));
		float size = 0f;
		if(texture.width > GetComponent<RectTransform>().rect.width - 10){
			size = (float)texture.height / (float)texture.width;
			big_avatar.GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().rect.width - 10, (GetComponent<RectTransform>().rect.width - 10) * size);
		}
		else if(texture.height > GetComponent<RectTransform>().rect.height - 10){
			size = (float)texture.width / (float)texture.height;
			big_avatar.GetComponent<RectTransform>().sizeDelta = new Vector2((GetComponent<RectTransform>().rect.height - 10) * size, GetComponent<RectTransform>().rect.height);
		}
		else{
			big_avatar.GetComponent<RectTransform>().sizeDelta = new Vector2(texture.width, texture.height);
		}
		
		// Keeps the created sprite on the current friend so it can be reused without decoding
		// again.
		currentFriend.big_avatar = new CustomImage(50f, 50f);
        currentFriend.big_avatar.sprite = big_avatar.sprite;
		
		EventDispatcher.SendEvent(EventName.LoadingHide);
	}

	public void HideBigAvatar() {
		big_avatar_container.gameObject.SetActive(false);
	}
}
