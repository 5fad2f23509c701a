/*
 * Holds the signed-in user's session data in static fields: server settings, groups, the friends
 * roster and the owner's avatar. It also drives the startup sequence after a connection. On
 * ConnectSuccess, CheckUserData requests the settings and then the friend list; each reply comes
 * back through JobResult, which parses it and calls CheckUserData again until all data is present
 * and the client is announced ready once. JobResult also handles avatar and avatar-hash replies,
 * caching images through FileSaver and filling UI targets that LoadAvatar queued. Static helpers
 * let other code look up friends, groups, settings and access, and the DC_ classes carry the
 * parsed server data.
 */
using Caltevex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UserData : MonoBehaviour
{
    public Texture2D[] system_avatars;

    /// <summary>
    /// Compared by substring in GetAccess; null means no access at all, and LogOut resets it to
    /// null.
    /// </summary>
    public static string accessLevel;
    public static ServerSettings settings;
    public static DC_ClientSettings clientSettings;
    public static DC_ClientSettings friendSettings;
    public static DC_ClientSettings finishedLectureSettings;

    public static string server;
    /// <summary>
    /// Replaced wholesale by SetOwnerUserName, so code holding the old reference keeps the previous
    /// object.
    /// </summary>
    public static DC_User ownerUser;
    /// <summary>
    /// Keyed by numeric group id; entry 0 is the synthetic "System" group that the GetSettings
    /// handler adds before parsing the Root entries.
    /// </summary>
    public static Dictionary<int, DC_Group> groups;
    /// <summary>
    /// Keyed by full id (name@server); null until the first GetFriends reply, so static lookups
    /// that touch it need that reply first.
    /// </summary>
    public static Dictionary<string, DC_User> friends;

    public static CustomImage avatar_data;
    public static DC_Group selectedGroup;
    /// <summary>
    /// Set in Awake so static methods such as AddToFriend can start coroutines on this
    /// MonoBehaviour.
    /// </summary>
    public static UserData instance;

    /// <summary>
    /// Guards the one-time startup announcement in CheckUserData; LogOut clears it so the next
    /// connection runs the announcement again.
    /// </summary>
    bool ready;

    /// <summary>
    /// Username to UI target (Image or UIButton) awaiting an avatar; holds at most one target per
    /// username while its request is pending.
    /// </summary>
    public static Dictionary<string, object> listWaitAvatar;
    private UserAvatarServerArray user_avatar_array;

    //---Public functions---
    public static void LoadAvatar(string username, object target)
    {
        // GetFriendByName never returns null: an unknown name gets a placeholder entry added to
        // friends, so friends must already exist.
        DC_User user = GetFriendByName(username);

        // A cached sprite is applied at once; only exact Image or UIButton types are handled, and
        // any other target type is left untouched.
        if (user.avatar != null && user.avatar.sprite != null)
        {
            if (target.GetType() == typeof(UnityEngine.UI.Image))
            {
                (target as UnityEngine.UI.Image).sprite = user.avatar.sprite;
            }

            if (target.GetType() == typeof(Caltevex.UIButton))
            {
                (target as Caltevex.UIButton).icon = user.avatar.sprite;
            }
        }
        else
        {
            // While a request for this username is pending, further calls are ignored, so only the
            // first target gets the avatar when it arrives.
            if (!listWaitAvatar.ContainsKey(username))
            {
                listWaitAvatar.Add(username, target);
                // The reply comes back through JobResult, which matches it to this username by
                // searching the request arguments for the same JSON fragment.
                EventDispatcher.SendEvent(EventName.Request,
                                          Agent.NODE_JS_AGENT,
                                          Method.GET_AVATAR,
                                          "{\"username\":\"" + username + "\"}"
                                          );
            }
        }
    }

    //---Private functions---
    private void Awake()
    {
        // Subscriptions are made here, so every handler depends on Awake having run before the
        // matching events fire.
        instance = this;
        ownerUser = new DC_User();
        listWaitAvatar = new Dictionary<string, object>();
        
        EventDispatcher.Add(EventName.ConnectSuccess, ConnectSuccess);
        EventDispatcher.Add(EventName.LogOut, LogOut);
        EventDispatcher.Add(EventName.UpdateFriends, UpdateFriends);
        EventDispatcher.Add(EventName.JobResult, JobResult);
    }

    private void ConnectSuccess()
    {
        DebugLog.Write(DebugLogType.Connect, "-", "Подключение завершено", "Success");
        CheckUserData();
    }

    private void CheckUserData()
    {
        DebugLog.Write(DebugLogType.Connect, "CheckUserData", "Проверка данных", GetCheckDataString());

        // Settings are fetched again if either settings object is missing or groups holds fewer
        // than 22 entries, counting the System group added by the GetSettings handler.
        if (clientSettings == null || friendSettings == null || groups == null || groups.Count < 22)
        {
            DebugLog.Write(DebugLogType.Connect, "-", "Загрузка настроек", "Start");
            // Two separate requests are sent; the GetSettings handler tells the Dialog reply apart
            // by looking for "agent":"Dialog" in the result text.
            EventDispatcher.SendEvent(EventName.Request, Agent.ADMIN_SETUP, Method.GET_SETTINGS, "{\"agent\":\"Client\"}");
            EventDispatcher.SendEvent(EventName.Request, Agent.ADMIN_SETUP, Method.GET_SETTINGS, "{\"agent\":\"Dialog\"}");
        }
        else if (friends == null)
        {
            DebugLog.Write(DebugLogType.Connect, "-", "Загрузка друзей", "Start");
            // The reply reaches the GetFriends region of JobResult, which calls CheckUserData
            // again while ready is still false.
            UpdateFriends();
        }
        else
        {
            // All data is present at this point; the model is refreshed on every pass, while the
            // block below runs once per login.
            MainModelUpdate();

            DebugLog.Write(DebugLogType.Connect, "CheckUserData", "Данные загружены", "Success");

            if (!ready)
            {
                ready = true;
                EventDispatcher.SendEvent(EventName.ClientReady);
                EventDispatcher.SendEvent(EventName.WindowHide);
                EventDispatcher.SendEvent(EventName.Window3DHide);
                EventDispatcher.SendEvent(EventName.Window3DShow, "Page_3D_BottomMenu", 0.5f);
                EventDispatcher.SendEvent(EventName.LoadingHide);
                EventDispatcher.SendEvent(EventName.FaceShow);

                try
                {
                    // One file per owner name; each line is a stored roster command that gets
                    // replayed now that the client is ready.
                    string path = FileSaver.GetAppDataPath() + "/offlineRequests_" + ownerUser.name + ".txt";
                    // File.ReadAllText throws when the file is missing, and the empty catch below
                    // swallows that, so having no saved requests is the normal quiet path.
                    string content = File.ReadAllText(path);

                    if (content != null && content != string.Empty)
                    {
                        string[] rtn = Lib.ParseStr(content, "\n");

                        foreach (string item in rtn)
                        {
                            // Lines shorter than three characters, such as blank lines or stray
                            // carriage returns, are skipped rather than dispatched.
                            if (item.Length < 3) continue;
                            EventDispatcher.SendEvent(EventName.RosterReceiveCommand, string.Empty, item);
                        }

                        // Deleted only after every line was dispatched, so an exception partway
                        // through leaves the file in place for the next startup.
                        File.Delete(path);
                    }
                }
                catch (System.Exception) { }
            }

            xmpp.ready = true;
            xmpp.onMsg = true;

            // The owner name falls back to the login credentials when no earlier code has set it.
            if (string.IsNullOrEmpty(UserData.ownerUser.name))
            {
                SetOwnerUserName(Login.login, Login.server);
            }
        }
    }

    private void UpdateFriends()
    {
        EventDispatcher.SendEvent(EventName.Request, Agent.NODE_JS_AGENT, Method.GET_FRIENDS, "{}");
    }

    private void MainModelUpdate()
    {
        // With at most one friend there is no history to sync, so the history flag is set straight
        // away.
        if (friends.Values.Count <= 1) Chat.is_history_inited = true;

        string users_for_hash_request = string.Empty;

        foreach (DC_User user in friends.Values)
        {
            // Entries with status None are left out of the model entirely, both when adding and
            // when updating.
            if (user.info.status == UserStatus.None) continue;

            // Friends not yet in MainModel are added, their history load is started, and their
            // bare name (the part before '@') is collected for the avatar-hash request.
            if(MainModel.instance.friends == null || !MainModel.instance.friends.ContainsKey(user.id))
            {
                MainModel.instance.AddFriendToModel(user);
                MainModel.instance.friends[user.id].user_chat.LoadStartHistoryAsync(null);
                users_for_hash_request += user.id.Split('@')[0] + ",";

                // A matching id containing "system" becomes Chat.currentUser, so the last such new
                // entry in iteration order wins.
                if(user.id.Contains("system"))
                {
                    Chat.currentUser = user;
                }
            }
            else if (MainModel.instance.friends.ContainsKey(user.id))
            {
                // Friends already in the model only get their info refreshed; no history load or
                // hash request is made for them.
                MainModel.instance.friends[user.id].UpdateUserInfo(user);
            }
        }

        EventDispatcher.SendEvent(EventName.UpdateUnreadMessagesVisual);

        FileSaver.GetLocalSettings(LocalSettingsType.UNREAD_MESSAGES);

        Chat.is_friend_loaded = true;

        if (users_for_hash_request != string.Empty)
        {
            QueueServerRequestData request = new QueueServerRequestData();
            request.queueAgent = Agent.NODE_JS_AGENT;
            request.queueMethod = Method.GET_AVATAR_HASHES;
            // The list always ends with a comma, and the owner's login is appended last; for new
            // friends anna and bob the key lists "anna,bob,<login>".
            request.queueKey = "{\"userNames\":\"" + users_for_hash_request + Login.login + "\"}";
            request.timeout = 0.1f;

            // The request is queued through MainModel rather than sent directly; the reply is
            // handled in the GetAvatarHashes region of JobResult.
            MainModel.instance.AddQueueRequest(request);
        }
    }



    /// <summary>
    /// Receives the owner's hash from the GetAvatarHashes reply and downloads the avatar only when
    /// there is no cached copy or the cached hash differs.
    /// </summary>
    private void DefineUserAvatar(string hash)
    {
        avatar_data = FileSaver.GetUserAvatar(Login.user_id);

        if (avatar_data != null)
        {
            if (avatar_data.image_hash != hash)
            {
                LoadUserAvatarFromServer();
            }
            else
            {
                // The hashes match, so the cached image is current and listeners are told it is
                // available without any download.
                EventDispatcher.SendEvent(EventName.UserAvatarLoadedFromServer, Login.login);
            }
        }
        else
        {
            LoadUserAvatarFromServer();
        }
    }

    private void LoadUserAvatarFromServer()
    {
        // The username sent here is what JobResult matches against the bare part of Login.user_id
        // to route the reply to SaveUserAvatar.
        string key = "{\"username\":\"" + Login.login + "\"}";

        QueueServerRequestData request = new QueueServerRequestData();
        request.queueAgent = Agent.NODE_JS_AGENT;
        request.queueMethod = Method.GET_AVATAR;
        request.queueKey = key;
        request.timeout = 0.1f;

        MainModel.instance.AddQueueRequest(request);
    }

    private void SaveUserAvatar(string data)
    {
        // An empty response means the server has no avatar, so the cache and the event are both
        // skipped.
        if (data != string.Empty)
        {
            // The 50x50 size is only the initial size; the stored bytes are the decoded base64
            // payload as received.
            avatar_data = new CustomImage(50, 50);
            avatar_data.image_bytes = System.Convert.FromBase64String(data);

            FileSaver.SaveImage(avatar_data, Login.user_id);

            EventDispatcher.SendEvent(EventName.UserAvatarLoadedFromServer, Login.login);
        }
    }

    private void JobResult(object[] args)
    {
        // Every region below is tested on its own, not as an else-if chain; only the GetSettings
        // region can return early, and it comes last.
        DC_Job job = (DC_Job)args[0];

        #region JobResult.GetAvatar

        if (job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_AVATAR)
        {
            // The request arguments are searched as raw text to find which username the avatar
            // reply belongs to.
            string req_data = Lib.DecodeJsonString(job.method.args[0].value);
            // REQUEST OWNER AVATAR
            if (req_data.Contains("\"username\":\"" + Login.user_id.Split('@')[0] + "\""))
            {
                string result_formatted = Lib.DecodeJsonString(job.result);

                UserAvatarServerResponse data = DataClass.ToObject<UserAvatarServerResponse>(result_formatted);

                SaveUserAvatar(data.response);
            }
            else // REQUSET OTHER USER AVATAR
            {
                // Matches the reply to a queued target by the same username fragment that
                // LoadAvatar sent.
                foreach (var user in listWaitAvatar)
                {
                    if (req_data.Contains("\"username\":\"" + user.Key + "\""))
                    {
                        DC_User currUser = GetFriendByName(user.Key);

                        string resAvatar_base64 = DataClass.ToObject<UserAvatarServerResponse>(Lib.DecodeJsonString(job.result)).response;

                        if (resAvatar_base64 != string.Empty)
                        {
                            currUser.avatar = new CustomImage(50, 50);
                            currUser.avatar.image_bytes = System.Convert.FromBase64String(resAvatar_base64);

                            // Texture2D.LoadImage resizes the texture to the decoded image, so the
                            // sprite rect uses the loaded width and height, pivoted at the
                            // top-left.
                            Texture2D tx = new Texture2D(50, 50);
                            tx.LoadImage(currUser.avatar.image_bytes);
                            currUser.avatar.sprite = Sprite.Create(tx, new Rect(0, 0, tx.width, tx.height), new Vector2(0, 1));

                            FileSaver.SaveImage(currUser.avatar, currUser.id);
                        }

                        // If the reply was empty and no avatar was cached, the target keeps its
                        // current image.
                        if (currUser.avatar != null && user.Value.GetType() == typeof(UnityEngine.UI.Image))
                        {
                            (user.Value as UnityEngine.UI.Image).sprite = currUser.avatar.sprite;
                        }

                        if (currUser.avatar != null && user.Value.GetType() == typeof(Caltevex.UIButton))
                        {
                            (user.Value as Caltevex.UIButton).icon = currUser.avatar.sprite;
                        }

                        // The entry is removed while the dictionary is being enumerated, and the
                        // break right after stops the enumeration before the change can make it
                        // throw.
                        listWaitAvatar.Remove(user.Key);

                        break;
                    }
                }
            }
        }

        #endregion

        #region JobResult.GetAvatarHashes

        if (job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_AVATAR_HASHES)
        {
            string result_formatted = Lib.DecodeJsonString(job.result);

            // Stored in a field, but only read inside this loop.
            user_avatar_array = DataClass.ToObject<UserAvatarServerArray>(result_formatted);

            foreach (UserAvatarServerData avatar in user_avatar_array.response)
            {
                Debug.LogError("[" + avatar.username + "][" + avatar.mini_avatarhash + "][" + avatar.big_avatarhash + "]");

                // Hashes for other users go to their MainModel entry, keyed by name@server; the
                // owner's own hash goes to DefineUserAvatar to decide whether to download.
                if (avatar.username != Login.login)
                {
                    if (MainModel.instance.friends != null && MainModel.instance.friends.ContainsKey(avatar.username + '@' + Login.server))
                    {
                        MainModel.instance.friends[avatar.username + '@' + Login.server].UpdateAvatarHash(avatar.mini_avatarhash, avatar.big_avatarhash);
                    }
                }
                else
                {
                    DefineUserAvatar(avatar.avatarhash);
                }
            }
        }

        #endregion
        
        #region JobResult.GetFriends

        if (job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_FRIENDS)
        {
            string result_formatted = Caltevex.Lib.DecodeJsonString(job.result);

            DC_Friends data = DataClass.ToObject<DC_Friends>(result_formatted);
            // The dictionary is created on first use and merged into afterwards, so existing
            // DC_User objects are reused and references held elsewhere stay valid.
            if (friends == null) { friends = new Dictionary<string, DC_User>(); }

            foreach (DC_FriendsItem friend in data.response)
            {
                DC_User user = null;

                if(friends.ContainsKey(friend.rosterName))
                {
                    user = friends[friend.rosterName];
                }
                else
                {
                    user = new DC_User();
                    user.info = new DC_UserInfoItem();
                }

                // Only a reused entry can reach this with null info, because new entries get info
                // just above; such a system user gets the System status and group "0".
                if(user.name == "system" && user.info == null)
                {
                    user.info = new DC_UserInfoItem();
                    user.info.groupID = "0";
                    user.info.status = UserStatus.System;
                }

                // SetID normalizes a bare roster name to name@server, so the key used in the Add
                // below can differ from rosterName.
                user.SetID(friend.rosterName);
                user.info.date = friend.updateDate;
                user.info.groupID = friend.groupId.ToString();
                user.info.status = friend.status;
                // The group is looked up by building "group_<id>", which GetGroup(string) parses
                // back to the number, so groups must already be loaded.
                user.group = GetGroup("group_" + user.info.groupID);

                if (!friends.ContainsKey(friend.rosterName))
                {
                    friends.Add(user.id, user);
                }
            }

            DebugLog.Write(DebugLogType.Connect, "-", "Обновление списка друзей", "Success");

            // During startup the reply moves the CheckUserData sequence forward; after that it
            // signals a roster change and refreshes the model.
            if (!ready) { CheckUserData(); }
            else
            {
                EventDispatcher.SendEvent(EventName.FriendStatusChanged);
                MainModelUpdate();
            }
        }

        #endregion

        #region JobResult.UpdateUserOnServer

        if (job.method.agentName == Agent.JAVA_AGENT)
        {
            // Any friend-list change confirmed by the server triggers a full friend reload instead
            // of a local edit.
            if (job.method.name == Method.REMOVE_FRIEND ||
                job.method.name == Method.SEND_FRIEND_REQUEST ||
                job.method.name == Method.ADD_FRIEND)
            {
                UpdateFriends();
            }
        }

        if (job.method.agentName == Agent.LICENSE_AGENT && job.method.name == Method.ADD_FRIEND)
        {
            //стать друзьями
            UpdateFriends();
        }

        #endregion

        #region JobResult.GetSettings

        // The Dialog and Client settings replies share this handler; they are told apart only by
        // the result text.
        if (job.method.agentName == Agent.NODE_JS_AGENT && job.method.name == Method.GET_SETTINGS)
        {
            string result_formatted = Caltevex.Lib.DecodeJsonString(job.result);
            // The shared static settings field is overwritten by whichever reply was handled last.
            settings = DataClass.ToObject<ServerSettings>(result_formatted);
            if (result_formatted.Contains("\"agent\":\"Dialog\""))
            {
                // Only the Dialog reply's FinishedLecture entry is used; returning here keeps that
                // reply from rebuilding the groups. Without that entry, the reply falls through to
                // the group parsing below.
                foreach (SettingData item in settings.response[0].settings)
                {
                    if (item.name == "FinishedLecture")
                    {
                        PlayerLecture.endLecture = item.values;
                        return;
                    }
                }
            }

            // Groups are rebuilt from scratch on every settings reply, so entries from an earlier
            // reply do not survive.
            groups = new Dictionary<int, DC_Group>();

            DC_Group allFriends = new DC_Group();
            allFriends.id = 0;
            allFriends.strID = "System";
            groups[0] = allFriends;

            try
            {
                foreach (SettingData item in settings.response[0].settings)
                {
                    if (item.name == "FaceSettings")
                    {
                        clientSettings = DataClass.ToObject<DC_ClientSettings>(item.values);
                    }
                    else if (item.name == "FriendSettings")
                    {
                        friendSettings = DataClass.ToObject<DC_ClientSettings>(item.values);
                    }
                    else if (item.name.Contains("Root"))
                    {
                        // Drops the first five characters of the name; a name such as Root_4
                        // yields group 4. A duplicate index makes Add throw, which the catch below
                        // reports.
                        int index = System.Convert.ToInt32(item.name.Substring(5));
                        DC_Group group = DataClass.ToObject<DC_Group>(item.values);
                        group.id = index;
                        group.strID = "group_" + group.id;
                        groups.Add(index, group);
                    }
                }
            }
            catch (System.Exception) { DebugLog.Write(DebugLogType.Connect, "-", "Загрузка настроек", "Error"); EventDispatcher.SendEvent(EventName.LoadingHide); EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, "Ошибка загрузки настроек\nОбратитесь в техподдержку"); return; }

            // Reached only when every entry parsed, and it loops back into CheckUserData to move
            // on to the friend list.
            DebugLog.Write(DebugLogType.Connect, "-", "Загрузка настроек", "Success");

            CheckUserData();
        }

        #endregion
    }

    public static void AddToFriend(string id, string group)
    {
        DC_User user = GetFriendByID(id);
        // Used whenever the group argument is empty or cannot be parsed as an integer, since the
        // conversion error is swallowed.
        int groupID = 11;

        try { if (group != null && group != string.Empty) groupID = System.Convert.ToInt32(group); }
        catch (System.Exception) { }

        // A user who already sent an incoming request is accepted through the license agent;
        // anyone else gets a new request carrying the group id.
        if (user.info.status == UserStatus.Request_In)
        {
            EventDispatcher.SendEvent(EventName.Request, Agent.LICENSE_AGENT, Method.ADD_FRIEND, "{\"friendLogin\":\"" + user.name + "\"}");
            EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, user.name + "\n" + "Добавлен в друзья");
        }
        else
        {
            EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_AGENT, Method.SEND_FRIEND_REQUEST, "{\"friendLogin\":\"" + user.name + "\",\"groupId\":" + groupID + "}");
            EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, user.name + "\n" + "Отправлен запрос в друзья");
        }

        // After a one-second delay, a roster command tells the other user that the friend list
        // changed, passing the owner id as its value.
        instance.StartCoroutine(instance.SendFriendsChanged(user.id, "friends_changed", UserData.ownerUser.id));
    }

    /// <summary>
    /// GetFriendByID adds a placeholder if the id is unknown, so the request goes out even for
    /// users not yet in friends.
    /// </summary>
    public static void RemoveFriend(string id, bool showModal = true)
    {
        DC_User user = GetFriendByID(id);

        EventDispatcher.SendEvent(EventName.Request, Agent.JAVA_AGENT, Method.REMOVE_FRIEND, "{\"friendLogin\":\"" + user.name + "\"}");

        if (showModal)
        {
            // The message depends on the status before removal: friends are told they were
            // removed, and anyone else that the request was cancelled.
            if (user.info.status == UserStatus.Friend)
            {
                EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, user.name + "\n" + "Удалён из друзей");
            }
            else
            {
                EventDispatcher.SendEvent(EventName.WindowModalShow, WindowName.MODAL_MESSAGE, 0, user.name + "\n" + "Заявка в друзья отменена");
            }
        }

        instance.StartCoroutine(instance.SendFriendsChanged(user.id, "friends_changed", UserData.ownerUser.id));
    }

    private IEnumerator SendFriendsChanged(string userID, string commandName, object commandValue)
    {
        // The delay gives the friend request sent just before it a head start on the server before
        // the roster command goes out.
        yield return new WaitForSeconds(1f);
        CommandManager.SendRosterCommand(userID, commandName, commandValue);
    }

    private void LogOut()
    {
        // Settings and groups are kept, so on the next connection CheckUserData skips the settings
        // load and goes straight to loading friends.
        ready = false;
        accessLevel = null;
        friends = null;
        selectedGroup = null;
    }

    public static bool GetAccess(LevelAccess levelAccess)
    {
        // Access is granted by a plain substring test against the enum name; any later check can
        // only return false.
        if (accessLevel == null) return false;
        else if (accessLevel.Contains(levelAccess.ToString())) return true;
        else if (ownerUser.name == "demo_user") return false;

        return false;
    }

    /// <summary>
    /// Searches the client settings first, then the friend settings, and never returns null: an
    /// unknown name gives a fresh setting whose value is "0".
    /// </summary>
    public static DC_ClientSetting GetSetting(string name)
    {
        // The settings containers are created empty when missing, so a call made before the
        // settings load simply finds nothing.
        if (clientSettings == null) { clientSettings = new DC_ClientSettings(); }

        foreach (DC_ClientSetting item in clientSettings.settings)
        {
            if (item.name == name) { return item; }
        }

        if (friendSettings == null) { friendSettings = new DC_ClientSettings(); }

        foreach (DC_ClientSetting item in friendSettings.settings)
        {
            if (item.name == name) { return item; }
        }

        return new DC_ClientSetting();
    }

    //---Users---
    public static void SetOwnerUserName(string userName, string userServer)
    {
        // Also sets the static server that SetID and GetFriendByName use to build name@server ids.
        server = userServer;
        ownerUser = new DC_User();
        ownerUser.name = userName;
        ownerUser.id = userName + "@" + userServer;
    }

    /// <summary>
    /// Works only with bare names; the configured server is appended to build the key.
    /// </summary>
    public static DC_User GetFriendByName(string userName)
    {
        string userID = userName + "@" + server;
        return GetFriendByID(userID);
    }

    /// <summary>
    /// Unknown ids are added to friends as placeholders, so every lookup grows the roster. friends
    /// must not be null.
    /// </summary>
    public static DC_User GetFriendByID(string userID)
    {
        DC_User user = null;

        if (friends.ContainsKey(userID)) { user = friends[userID]; }
        else
        {
            user = new DC_User();
            user.SetID(userID);

            if (!friends.ContainsKey(user.id)) { friends.Add(user.id, user); }
        }

        // A user named "system" is the one entry left with null info here; every other returned
        // user has info set.
        if (user.name != "system" && user.info == null) { user.info = new DC_UserInfoItem(); }

        return user;
    }

    public static List<DC_User> GetFriendsByGroup(int groupID)
    {
        List<DC_User> rtnValue = new List<DC_User>();

        foreach (DC_User user in friends.Values)
        {
            // Only confirmed friends are returned; users without a group never match.
            if (user.info.status != UserStatus.Friend) continue;

            if (user.group != null && user.group.id == groupID)
            {
                rtnValue.Add(user);
            }
        }

        return rtnValue;
    }

    //---Groups---
    public static DC_Group GetGroup(string groupName)
    {
        // Text after the first comma is dropped, and the next line drops the 6-character "group_"
        // prefix, so "group_12,x" resolves to id 12.
        int index = groupName.IndexOf(",");
        if (index > 0) { groupName = groupName.Substring(0, index); }

        try
        {
            // Any malformed name, such as a missing prefix or a non-numeric rest, gives null
            // instead of an exception.
            int groupID = System.Convert.ToInt32(groupName.Substring(6));
            return GetGroup(groupID);
        }
        catch (System.Exception) { return null; }
    }

    public static DC_Group GetGroup(int groupID)
    {
        if (groups.ContainsKey(groupID)) { return groups[groupID]; }
        else { return null; }
    }

    //---Other---
    public static string GetRatingString(int value)
    {
        string rtnValue = value.ToString() + " ";
        rtnValue += "- словарный запас";
        return rtnValue;
    }

    public static List<DC_User> GetUsersByStatus(UserStatus status)
    {
        List<DC_User> rtnValue = new List<DC_User>();

        foreach (DC_User friend in friends.Values)
        {
            // A side effect of this query: missing info is created, and a user named "system" is
            // forced to System status before the comparison.
            if (friend.info == null) { friend.info = new DC_UserInfoItem(); }
            if(friend.name == "system" && friend.info.status!= UserStatus.System) { friend.info.status = UserStatus.System; }

            if (friend.info.status == status) rtnValue.Add(friend);
        }

        return rtnValue;
    }

    /// <summary>
    /// Builds a short presence summary for the debug log, for example "cs + | fs - | gr + 5 | frs
    /// -".
    /// </summary>
    private string GetCheckDataString()
    {
        string rtnValue = "cs ";

        if (clientSettings == null) rtnValue += "- | ";
        else rtnValue += "+ | ";

        string fs = "fs ";
        if (friendSettings == null) fs += "- | ";
        else fs += "+ | ";

        string grRt = "gr ";
        if (groups == null) grRt += "- | ";
        else grRt += "+ " + groups.Count + " | ";

        string frsRt = "frs ";
        if (friends == null) frsRt += "-";
        else frsRt += "+";

        return rtnValue + fs + grRt + frsRt;
    }
}

[Serializable]
public class DC_User
{
    public string id = string.Empty;
    public string name = string.Empty;
    public DC_Group group;
    public DC_UserInfoItem info;
    public DC_UserData data;
    public CustomImage avatar;
    public CustomImage big_avatar;

    public DC_User() { }

    /// <summary>
    /// A bare name gets the current UserData.server appended, for example "anna" gives id
    /// "anna@&lt;server&gt;"; an id that already has '@' is kept, and its name is the part before
    /// it.
    /// </summary>
    public void SetID(string userID)
    {
        int index = userID.IndexOf("@");

        if (index == -1)
        {
            id = userID + "@" + UserData.server;
            name = userID;
        }
        else
        {
            id = userID;
            name = userID.Substring(0, index);
        }
    }
}

public class DC_UsersInfo
{
    public List<DC_UserData> usersInfo;

    public DC_UsersInfo() { }
}

public class DC_UserData
{
    public string username;
    public string fullName;
    public string creationDate;
    public string birthday;
    public int cntRoots;
    public string country;
    public string city;
    public int sex;
    public int side;
    public double distance;
    public float sexSovmest;
    public double percent;
    public int openSessions;
    public List<DC_UserStatistic> userStatistics;

    public DC_UserData() { }

    /// <summary>
    /// Copies every public field of data into this object by reflection, so the two share list
    /// references such as userStatistics.
    /// </summary>
    public void SetData(DC_UserData data)
    {
        System.Reflection.FieldInfo[] myFieldInfo;

        myFieldInfo = this.GetType().GetFields();

        foreach (System.Reflection.FieldInfo item in myFieldInfo)
        {
            item.SetValue(this, item.GetValue(data));
        }
    }
}

[Serializable]
public class UserDataWrapper
{
    public DC_UserData response;
    public UserDataWrapper() { }
}

[Serializable]
public class DC_Group
{
    public string strID;
    public int id;
    public string group;
    public string group_info;
    public int group_members;
    public string root;
    public string stat;
    public string stat_info;

    public DC_Group() { }
}

//---Other---
public class DC_UserInfo
{
    public Dictionary<string, DC_UserInfoItem> users = new Dictionary<string, DC_UserInfoItem>();
    public string avatar_hash;

    public DC_UserInfo() { }

    /// <summary>
    /// Returns the roster objects from UserData.friends whose status in this map matches; keys
    /// missing from friends are skipped.
    /// </summary>
    public List<DC_User> GetUsersByStatus(UserStatus value)
    {
        List<DC_User> rtnValue = new List<DC_User>();

        foreach (KeyValuePair<string, DC_UserInfoItem> user in users)
        {
            if (user.Value.status == value && UserData.friends.ContainsKey(user.Key))
            {
                rtnValue.Add(UserData.friends[user.Key]);
            }
        }

        return rtnValue;
    }
}

[Serializable]
public class DC_UserInfoItem
{
    public UserStatus status;
    public string groupID;
    public string date;

    public DC_UserInfoItem() { }
}

[Serializable]
public class DC_ClientSettings
{
    public List<DC_ClientSetting> settings = new List<DC_ClientSetting>();

    public DC_ClientSettings() { }
}

[Serializable]
public class DC_ClientSetting
{
    public string name = string.Empty;
    /// <summary>
    /// Defaults to "0", so a lookup that finds no setting still reads as zero.
    /// </summary>
    public string value = "0";
    public string desc = string.Empty;
    public string values = string.Empty;

    public DC_ClientSetting() { }
}

[Serializable]
public class DC_Friends
{
    public List<DC_FriendsItem> response;
    public DC_Friends() { }
}

[Serializable]
public class DC_FriendsItem
{
    public string updateDate;
    public int groupId;
    public string name;
    public string rosterName;
    public UserStatus status;

    public DC_FriendsItem() { }
}

[Serializable]
public class DC_UserRoster
{
    public string jid;
    public string name;
    public string nike;
    public string group;
    public string subcription;
    public string status;
    public int statusID;
    public string statusText;

    public DC_UserRoster() { }
}
