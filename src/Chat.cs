/*
 * Runs the chat for the signed-in user and routes messages between the xmpp transport, the shared
 * MainModel friend histories and the UI, which it reaches through EventDispatcher events. Awake
 * registers the handlers and restores setup from PlayerPrefs. Outgoing text is sent as Base64 of
 * its UTF-8 bytes and appended to the current friend's history. Incoming messages are buffered
 * until InitChatView runs, then parsed as JSON system commands or plain text. Dialog commands wait
 * in systemMessages, move one at a time into current_dialogs through CheckAnswers, and are shown
 * by CheckAndExecDialog once a "finish" arrives. History loads asynchronously and is handed to
 * Update through a flag.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Caltevex;
using UnityEngine.Networking;
using JsonFx.Json;

public class Chat : MonoBehaviour {
    public const float chat_change_state_timeout = 3.0f;
    private string ttsRequest = @"http://localhost:59125/process?INPUT_TYPE=TEXT&OUTPUT_TYPE=AUDIO&O&AUDIO_OUT=WAVE_FILE&LOCALE=ru&VOICE=voxforge-ru-nsh&AUDIO=WAVE_FILE&INPUT_TEXT=%text%&OUTPUT_TEXT=&effect_Volume_selected=off&effect_Volume_parameters=amount:2.0&effect_TractScaler_selected=off&effect_TractScaler_parameters=amount:1.10&effect_Robot_selected=off&effect_Robot_parameters=amount:100.0&effect_Whisper_selected=off&effect_Whisper_parameters=amount:100.0&effect_Stadium_selected=off&effect_Stadium_parameters=amount:100.0";
    /// <summary>
    /// Queue of parsed JSON messages whose command is omonims, select or feedback; ParsingMessage
    /// appends and CheckAnswers takes them out one per call, in arrival order.
    /// </summary>
    public List<DC_SystemMessage> systemMessages;
    public Dictionary<int, DC_SystemMessage> dialogs;

    /// <summary>
    /// Rolling log of received non-state messages, with the sender wrapped in a yellow rich-text
    /// colour tag. The trim runs before each add, so it holds at most 11 entries: at 11, one is
    /// removed and one is added.
    /// </summary>
    public static List<string> listMessages;
    private static DC_User _currentUser;
    private static DC_SystemMessage _system_dialog;
    private static DC_SystemAnswer _omonims_data;

    /// <summary>
    /// False while a dialog message (omonims, select, feedback) is pending and true again after
    /// "finish"; every write also broadcasts ChatSendMessageEnable.
    /// </summary>
    private static bool _isChatVisualReady = true;
    /// <summary>
    /// One-shot flag that Update consumes to show the friend-messages button on the next frame
    /// after history is marked initialised.
    /// </summary>
    private static bool _can_show_friend_messages_button = false;
    public static bool _is_history_inited = false;
    private static bool _is_friend_loaded = false;

    /// <summary>
    /// The setter sends ChatSendMessageEnable on every assignment, even when the value is
    /// unchanged.
    /// </summary>
    public static bool isChatVisualReady
    {
        get { return _isChatVisualReady; }
        set {
            _isChatVisualReady = value;
            EventDispatcher.SendEvent(EventName.ChatSendMessageEnable, _isChatVisualReady);
        }
    }
    /// <summary>
    /// The stored value is returned only while the current user's id contains "system". For any
    /// other conversation the getter yields null, though the stored data is kept.
    /// </summary>
    public static DC_SystemAnswer current_omonims_data {
        get {
            if (currentUser == null)
            {
                return null;
            }
            if (currentUser.id.IndexOf("system") > -1)
            {
                return _omonims_data;
            }
            else
            {
                return null;
            }
        }
        set { _omonims_data = value; }
    }
    /// <summary>
    /// Assigning null does not clear the user. It falls back to the "system@" + Login.server friend
    /// when UserData.friends exists, and otherwise leaves the previous user in place.
    /// </summary>
    public static DC_User currentUser
    {
        get { return _currentUser; }
        set
        {
            if (value != null)
            {
                _currentUser = value;
            }
            else
            {
                if (UserData.friends != null)
                {
                    _currentUser = UserData.friends["system@" + Login.server];
                }

            }
        }
    }
    /// <summary>
    /// Gated the same way as current_omonims_data: visible only while a system user is the current
    /// conversation.
    /// </summary>
    public static DC_SystemMessage current_system_dialog {
        get {
            if (currentUser == null)
            {
                return null;
            }
            if (currentUser.id.IndexOf("system") > -1)
            {
                return _system_dialog;
            }
            else
            {
                return null;
            }
        }
        set { _system_dialog = value; }
    }

    public static Chat instance;
    public static bool is_chat_open;
    public static bool chat_inited;
    public static string synthesMode;
    public static string jidUser;
    public static bool opened;
    public static Dictionary<string, DC_UserRoster> listUsers;
    public static DC_ChatSetup setup;
    public static Dictionary<string, int> unread_messages_by_user = new Dictionary<string, int>();

    public static bool is_friend_loaded {
        get { return _is_friend_loaded; }
        set { _is_friend_loaded = value; }
    }
    /// <summary>
    /// Setting true arms the one-shot button flag that Update acts on. Setting false leaves any
    /// armed flag untouched.
    /// </summary>
    public static bool is_history_inited {
        get { return _is_history_inited; }
        set {
            _is_history_inited = value;
            if (value)
            {
                _can_show_friend_messages_button = true;
            }
        }
    }

    /// <summary>
    /// Counts system messages posted to the open chat since the last dialog. It is copied into
    /// max_messages_in_pack on "finish", and CheckAndExecDialog zeroes all three counters.
    /// </summary>
    public int dynamic_chat_message_pos = 0;
    public int current_chat_message_pos = 0;
    public int max_messages_in_pack = 0;
    /// <summary>
    /// CheckAndExecDialog calls Clear on this list, so it must be assigned before a dialog is
    /// executed. A non-empty queue on "finish" with the chat open keeps that handler from executing
    /// the dialog.
    /// </summary>
    public List<UIDialogListItem> system_chat_synth_queue;
    /// <summary>
    /// Set false while a message from a system sender is processed and true again on "finish".
    /// </summary>
    public bool can_hide_chat_block = true;

    private xmpp XMPP;
    private int indexValue;
    private string userDialogName;
    private string last_user_message;
    private bool chat_view_inited;
    /// <summary>
    /// Whole argument arrays of messages that arrive before the chat view is ready; InitChatView
    /// replays them once, in arrival order.
    /// </summary>
    private List<object[]> receive_message_args = new List<object[]>();

    public static int unread_messages_count = 0;

    /// <summary>
    /// Set by the history callback and consumed by Update, so the visual work happens inside the
    /// frame loop rather than in the callback.
    /// </summary>
    private bool isHistoryComing = false;

    private int current_chat_item_count = 0;

    private DC_ChatHistory current_history;
    private int stack_over;
    private List<DC_SystemMessage> current_dialogs;

    void Awake()
    {
        // Hides the friend-messages button until history is marked initialised.
        EventDispatcher.SendEvent(EventName.BottomMenuFriendMessages, false);

        // The static instance is set before any handler is registered; CheckAndExecDialog and the
        // "finish" branch reach the component through it.
        instance = this;
        XMPP = FindObjectOfType<xmpp>();
        listUsers = new Dictionary<string, DC_UserRoster>();
        systemMessages = new List<DC_SystemMessage>();
        listMessages = new List<string>();

        EventDispatcher.Add(EventName.ChatUserAdd, ChatUserAdd);
        EventDispatcher.Add(EventName.ChatSendMessage, ChatSendMessage);
        EventDispatcher.Add(EventName.RosterReceiveMessage, RosterReceiveMessage);
        EventDispatcher.Add(EventName.ChatPresence, ChatPresence);
        EventDispatcher.Add(EventName.ParsingSystemAnswer, ParsingSystemAnswer);
        EventDispatcher.Add(EventName.SystemAnswerSend, SystemAnswerSend);
        EventDispatcher.Add(EventName.UpdateUnreadMessages, UpdateUnreadMessages);
        EventDispatcher.Add(EventName.ResetUnreadMessages, ResetUnreadMessages);

        Messenger.AddListener("xmpp_on_sync", onXmppSync);
        Messenger.AddListener("get_chat_history_next_page", GetChatHistoryNextPage);

        // With no saved setup a default DC_ChatSetup is used; otherwise the stored JSON is
        // deserialised.
        var saveChat = PlayerPrefs.GetString("chatSetup", string.Empty);
        if (saveChat == string.Empty)
            setup = new DC_ChatSetup();
        else
            setup = DataClass.ToObject<DC_ChatSetup>(saveChat);
        // A missing key and a stored "0" both end up as "4", so "0" is never kept.
        // CheckAndExecDialog treats "1" specially.
        synthesMode = PlayerPrefs.GetString("face_mode_id", "4");
        if (synthesMode == "0")
        {
            synthesMode = "4";
        }
    }
    /// <summary>
    /// Sums unread counts only for friends whose id does not contain "system". Unlike
    /// UpdateUnreadMessages, it sends no visual events and saves nothing.
    /// </summary>
    private void ResetUnreadMessages()
    {
        unread_messages_count = 0;
        foreach (var item in MainModel.instance.friends)
        {
            if (item.Value.user_info.id.IndexOf("system") == -1)
            {
                unread_messages_count += item.Value.user_chat.unread_messages_count;
            }
        }
    }
    /// <summary>
    /// Recomputes the total across every friend, system included, then refreshes both
    /// unread-message visuals and persists the unread-messages local setting.
    /// </summary>
    void UpdateUnreadMessages()
    {
        unread_messages_count = 0;
        foreach (var item in MainModel.instance.friends)
        {
            unread_messages_count += item.Value.user_chat.unread_messages_count;
        }
        EventDispatcher.SendEvent(EventName.UpdateFriendMessagesVisual);
        EventDispatcher.SendEvent(EventName.UpdateUnreadMessagesVisual);
        FileSaver.SaveLocalSettings(LocalSettingsType.UNREAD_MESSAGES);
    }
    /// <summary>
    /// Does nothing until friends are loaded, and expects _currentUser to be set. It adds the user
    /// to the model if absent, starts the async history load with CreateHistoryVisual as callback,
    /// pushes the chat state for non-system users, and zeroes this user's unread count before
    /// recomputing the total.
    /// </summary>
    public void ChatInit()
    {
        if (_is_friend_loaded)
        {
            current_chat_item_count = 0;
            if (MainModel.instance == null)
            {
                return;
            }
            //This code is used when on Login we log in to a chat that had a previous session with the current user
            if (MainModel.instance.friends == null || !MainModel.instance.friends.ContainsKey(_currentUser.id))
            {
                MainModel.instance.AddFriendToModel(_currentUser);
            }
            if (MainModel.instance.friends.ContainsKey(_currentUser.id))
            {
                MainModel.instance.friends[_currentUser.id].user_chat.LoadStartHistoryAsync(CreateHistoryVisual);
            }

            if (_currentUser.id.IndexOf("system") == -1)
            {
                EventDispatcher.SendEvent(EventName.ChangeChatStateVisual, MainModel.instance.friends[_currentUser.id].user_chat.current_chat_state);
            }
            // Zeroed before UpdateUnreadMessages, so the conversation being opened no longer adds
            // to the total.
            MainModel.instance.friends[_currentUser.id].user_chat.unread_messages_count = 0;
            UpdateUnreadMessages();
        }
    }
    private void onXmppSync()
    {

    }
    /// <summary>
    /// Loads the next history page with the same callback as the first load, so both pass through
    /// Update and TestChatInit.
    /// </summary>
    private void GetChatHistoryNextPage()
    {
        MainModel.instance.friends[_currentUser.id].user_chat.LoadHistoryNextPageAsync(CreateHistoryVisual);
    }
    /// <summary>
    /// Only stores the history and raises a flag; Update shows it on a later frame.
    /// </summary>
    private void CreateHistoryVisual(DC_ChatHistory history)
    {
        current_history = history;
        isHistoryComing = true;
    }
    /// <summary>
    /// Waits 0.1 s after the history has been shown before InitChatView replays buffered messages,
    /// so they appear after the history.
    /// </summary>
    IEnumerator TestChatInit()
    {
        yield return new WaitForSeconds(0.1f);
        InitChatView();
    }
    /// <summary>
    /// Roster entries are keyed by name and the first one is kept for a duplicate name, but
    /// ChatUserAdded is still sent with the new object.
    /// </summary>
    private void ChatUserAdd(object[] args)
    {
        DC_UserRoster user = (DC_UserRoster)args[0];
        if (!listUsers.ContainsKey(user.name))
        {
            listUsers.Add(user.name, user);
        }
        EventDispatcher.SendEvent(EventName.ChatUserAdded, user);
    }

    /// <summary>
    /// True only when the chat is open, a current user exists, the part of its name before '@' is
    /// in listUsers, and that entry's status is USER_ONLINE. For example, "user1@host" is looked up
    /// as "user1".
    /// </summary>
    public bool CheckCurrentUserActivity()
    {
        if (opened)
        {
            if (currentUser == null)
            {
                return false;
            }
            string user_name = currentUser.name.Split('@')[0];
            if (!listUsers.ContainsKey(user_name))
            {
                return false;
            }
            DC_UserRoster user = listUsers[user_name];
            if (user != null)
            {
                switch (user.statusID)
                {
                    case ChatUsers.USER_ONLINE: return true;
                    case ChatUsers.USER_OFFLINE: return false;
                    default: return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }

    }
    /// <summary>
    /// Recognises the same three chat-state strings that ChatStateCommand defines.
    /// </summary>
    public bool CheckStatusCommand(string message)
    {
        if (message == "chs:a" || message == "chs:t" || message == "chs:c")
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Chat-state commands go out raw, not Base64, and skip history and last_user_message. Other
    /// text is sent as Base64 of its UTF-8 bytes: "hi" becomes "aGk=".
    /// </summary>
    private void ChatSendMessage(object[] args)
    {
        string message = (string)args[0];
        if (message == "chs:t" || message == "chs:a" || message == "chs:c")
        {
            XMPP.Send(currentUser.id, message);
            return;
        }
        // Kept so that a later "phraseStat" command can open statistics for the phrase the user
        // last sent.
        last_user_message = message;
        if (currentUser.name == "system")
        {
            EventDispatcher.SendEvent(EventName.LogFileAdd, "> To system: " + message);
        }
        byte[] bytesToEncode = Encoding.UTF8.GetBytes(message);
        string encoded_message = System.Convert.ToBase64String(bytesToEncode);

        if (currentUser != null)
        {
            XMPP.Send(currentUser.id, encoded_message);
        }
        DC_ChatItem chat_item = new DC_ChatItem();
        chat_item.system = false;
        chat_item.info = Login.login;
        chat_item.datetime = Lib.GetDateTime();
        chat_item.text = message;
        chat_item.raw_date = System.DateTime.Now;
        chat_item.from = Login.user_id;
        // The history append needs the model to be ready and currentUser.id to be a key in
        // friends.
        if (MainModel.instance != null && MainModel.instance.friends!=null)
        {
            MainModel.instance.friends[currentUser.id].user_chat.AddCurrentMessageToHistory(chat_item);
        }
        EventDispatcher.SendEvent(EventName.ChatAddMessage, chat_item);
    }
    /// <summary>
    /// The flag is set before the replay so that RosterReceiveMessage processes the buffered
    /// arguments instead of buffering them again. The flag also stops a second replay, even though
    /// the list is never emptied.
    /// </summary>
    public void InitChatView()
    {
        if (!chat_view_inited && receive_message_args!=null)
        {
            chat_view_inited = true;
            foreach (var args in receive_message_args)
            {
                RosterReceiveMessage(args);
            }
        }
        chat_inited = true;
    }
    void UnblockChatInputText()
    {
        EventDispatcher.SendEvent(EventName.ResetChatInputSize);
    }

    /// <summary>
    /// args[0] is the sender's bare name, which the code extends with "@" + Login.server for model
    /// lookups; args[1] is the message; an optional args[2] becomes the chat item's
    /// additional_info.
    /// </summary>
    private void RosterReceiveMessage(object[] args)
    {
        string user = (string)args[0];
        // Until the view is initialised, the whole argument array is queued and nothing else
        // happens.
        if (!chat_view_inited)
        {
            receive_message_args.Add(args);
            return;
        }
        string message = (string)args[1];
        if (user.IndexOf("system") > -1)
        {
            can_hide_chat_block = false;
        }

        DebugLog.Write(DebugLogType.ChatDebug, " NEW MESSAGE ", user + " : " + message, " - ");
        RomanStaticInfo.ErrorLog("New Message " + message);

        // Chat-state messages update the sender's stored state and, when the sender is the open
        // conversation, the visual. CLEAR only returns, leaving the state as it was.
        if (message == ChatStateCommand.TYPING ||
            message == ChatStateCommand.ACTIVE ||
            message == ChatStateCommand.CLEAR)
        {
            if (ChatStateCommand.CLEAR != message)
            {

                if (MainModel.instance.friends.ContainsKey(user + "@" + Login.server))
                {
                    MainModel.instance.friends[user + "@" + Login.server].user_chat.current_chat_state =
                        ChatStateCommand.GetChatState(message);
                }
                if (user + "@" + Login.server == currentUser.id)
                {
                    EventDispatcher.SendEvent(EventName.ChangeChatStateVisual, ChatStateCommand.GetChatState(message));
                }
            }
            return;
        }

        if (listMessages.Count > 10)
        {
            listMessages.RemoveAt(0);
        }

        listMessages.Add("<color=yellow>" + user + "</color> : " + message);

        userDialogName = user;
        DC_SystemMessage message_obj = ParsingMessage(user, message);
        // Plain-text messages come out of ParsingMessage with a null command, so they fall to the
        // default branch.
        switch (message_obj.command)
        {
            case "pay_url":
                {
                    // A URL containing '{' is passed to the purchase controller as a payment
                    // payload; any other URL is opened directly.
                    if (message_obj.url.IndexOf('{') < 0)
                    {
                        Application.OpenURL(message_obj.url);
                    }
                    else
                    {
                        PurchaseController.google_controller.ProcessPayment(message_obj.url);
                    }
                    break;
                }
            case "no_license":
                {
                    // Shows the text in a modal, passing UnblockChatInputText as its callback, and
                    // then raises LicenseNo.
                    EventDispatcher.SendEvent(EventName.WindowModalShow,
                        WindowName.MODAL_MESSAGE,
                        0,
                        message_obj.text,
                        new Action(UnblockChatInputText));
                    EventDispatcher.SendEvent(EventName.LicenseNo, message_obj.command);
                    break;
                }
            case "stat":
                {
                    MainController.stat_controller.ShowStatisticList();
                    break;
                }
            case "newTarget":
                {
                    MainModel.instance.word_from_create_target = String.Empty;
                    MainModel.instance.outer_target_name = message_obj.target;
                    MainModel.instance.current_selected_user_target = null;
                    MainController.ShowTargetsList();
                    MainController.ShowTargetInfo();
                    break;
                }
            case "viewTargets":
                {
                    MainController.ShowTargetsList();
                    break;
                }
            case "friends":
                {
                    MainController.GotoFindFriend(message_obj.group_id);
                    break;
                }
            case "phraseStat":
                {
                    MainController.stat_controller.GoToPhraseStatistic(last_user_message);
                    break;
                }
            // Records how many messages were posted in this pack. The dialog runs immediately only
            // when the chat is closed or the synth queue is missing or empty; otherwise it is not
            // executed here.
            case "finish":
                {
                    can_hide_chat_block = true;
                    max_messages_in_pack = dynamic_chat_message_pos;
                    DebugLog.Write(DebugLogType.ChatDebug, "update ", "max_messages_in_pack " + max_messages_in_pack, "=========");

                    if (!is_chat_open || instance.system_chat_synth_queue == null || instance.system_chat_synth_queue.Count == 0)
                    {
                        CheckAndExecDialog(max_messages_in_pack - 1);
                    }
                    break;
                }
            // Shows a modal about a sign-in from another device and then logs out.
            case "relogin":
                {
                    EventDispatcher.SendEvent(EventName.WindowModalShow,
                        WindowName.MODAL_MESSAGE,
                        0,
                        "Произведён вход с другого устройства");
                    EventDispatcher.SendEvent(EventName.LogOut);
                    break;
                }
            // ParsingMessage has already queued these messages; CheckAnswers moves the oldest one
            // into current_dialogs so the next "finish" can show it.
            case "feedback":
            case "select":
            case "omonims":
                {
                    CheckAnswers();
                    break;
                }
            case "lecture":
                {
                    EventDispatcher.SendEvent(EventName.LectureInfo, message);
                    break;
                }
            default:
                {
                    // A message with empty text produces no chat item and no notification.
                    if (message_obj.text == String.Empty)
                    {
                        break;
                    }
                    DC_ChatItem chat_item = new DC_ChatItem();
                    chat_item.system = true;
                    chat_item.info = user;
                    chat_item.datetime = Lib.GetDateTime();
                    chat_item.raw_date = System.DateTime.Now;
                    chat_item.text = message_obj.text;
                    // The sender is normalised to a full id: "user1" becomes "user1@" + server,
                    // and an id that already contains '@' is kept as it is.
                    chat_item.from = user.IndexOf("@") > -1 ? user : user + "@" + Login.server;

                    if(args.Length > 2)
                    {
                        chat_item.additional_info = (string)args[2];
                    }

                    if (message_obj.command == "hideBlock")
                    {
                        chat_item.is_spoiler = true;
                        chat_item.label = message_obj.label;
                    }
                    else
                    {
                        chat_item.is_spoiler = false;
                        chat_item.label = string.Empty;
                    }

                    // Every non-empty default message raises a launcher notification before the
                    // routing below.
                    LauncherConnector.instance.SendNotification(user, message_obj.text);
                    // Compares against the bare currentUser.name. A message from another
                    // conversation plays a sound, shows an info popup, ensures the sender is in
                    // the model, stores the item in that friend's history and returns, so the open
                    // chat view and its counter are left untouched.
                    if (user != currentUser.name)
                    {
                        EventDispatcher.SendEvent(EventName.SoundPlay, "IncomeMessage");
                        EventDispatcher.SendEvent(EventName.DialogInfoShow, string.Empty, 0, user);

                        string user_id = user + "@" + Login.server;
                        if (MainModel.instance.friends == null || !MainModel.instance.friends.ContainsKey(user_id))
                        {
                            if (message_obj.command != "finish")
                            {
                                MainModel.instance.AddFriendToModel(UserData.friends[user_id]);
                            }
                        }
                        if (message_obj.command != "select" && message_obj.command != "feedback" && message_obj.command != "finish")
                        {
                            MainModel.instance.friends[user + "@" + Login.server].user_chat.AddCurrentMessageToHistory(chat_item);
                        }

                        return;
                    }
                    else
                    {
                        // For the open conversation, the message is stored under _currentUser.id
                        // and then also shown below.
                        if (message_obj.command != "select" && message_obj.command != "feedback" && message_obj.command != "finish")
                        {
                            MainModel.instance.friends[_currentUser.id].user_chat.AddCurrentMessageToHistory(chat_item);
                        }
                    }

                    // A second item, carrying the parsed systemMessage, is built for the view,
                    // separate from the copy stored in history.
                    DC_ChatItem item = new DC_ChatItem();
                    item.systemMessage = message_obj;
                    item.system = true;
                    item.info = user;
                    item.datetime = Lib.GetDateTime();
                    item.text = message_obj.text;
                    item.raw_date = System.DateTime.Now;
                    item.from = user.IndexOf("@") > -1 ? user : user + "@" + Login.server;

                    if (message_obj.command == "hideBlock")
                    {
                        item.is_spoiler = true;
                        item.label = message_obj.label;
                        item.text = message_obj.text;
                    }
                    else
                    {
                        item.is_spoiler = false;
                        item.label = string.Empty;
                    }
                    RomanStaticInfo.ErrorLog("ChatAddMessage");

                    // Only posted while the chat is open, and each post increments
                    // dynamic_chat_message_pos, which "finish" later snapshots.
                    if (message_obj.command != "select" && message_obj.command != "feedback" && message_obj.command != "omonims" && message_obj.command != "finish")
                    {
                        if (is_chat_open)
                        {
                            EventDispatcher.SendEvent(EventName.ChatAddMessage, item);

                            DebugLog.Write(DebugLogType.ChatDebug, "dynamic_chat_message_pos ", dynamic_chat_message_pos);

                            dynamic_chat_message_pos++;
                        }
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Text starting with '{' is treated as JSON. A "friends" command is read through the
    /// integer-valued shape and its value copied into group_id. "text" and "endphrase" return
    /// early. "finish" restores the ready flags, and dialog commands clear them and queue the
    /// message. Anything else becomes a message with text only and a null command.
    /// </summary>
    private DC_SystemMessage ParsingMessage(string userName, string message)
    {
        DC_SystemMessage message_obj;
        if (message != null && message.Length > 0 && message.Substring(0, 1) == "{")
        {
            indexValue = 0;
            // A raw substring test that matches only the exact spelling with no spaces;
            // {"command": "friends"} with a space falls through to the generic parse.
            if (message.IndexOf("\"command\":\"friends\"") > -1)
            {
                DC_SystemMessageValueInt messageValueInt = DataClass.ToObject<DC_SystemMessageValueInt>(message);
                message_obj = new DC_SystemMessage();
                message_obj.command = messageValueInt.command;
                message_obj.text = messageValueInt.text;
                message_obj.group_id = messageValueInt.value;
            }
            else
            {
                message_obj = DataClass.ToObject<DC_SystemMessage>(message);
            }

            if (message_obj.command == "text")
            {
                return message_obj;
            }
            if (message_obj.command == "endphrase")
            {
                return message_obj;
            }
            if (message_obj.command == "finish")
            {
                isChatVisualReady = true;
                can_hide_chat_block = true;
            }
            if (message_obj.command == "omonims" || message_obj.command == "select" || message_obj.command == "feedback")
            {
                isChatVisualReady = false;
                systemMessages.Add(message_obj);
            }
            return message_obj;
        }
        else
        {
            if (message != null && message.Length > 0 &&  message.Substring(0, 1) == "{")
            {
                message_obj = DataClass.ToObject<DC_SystemMessage>(message);
            }
            else
            {
                message_obj = new DC_SystemMessage();
                message_obj.text = message;
            }
            return message_obj;
        }
    }
    /// <summary>
    /// Moves at most one queued dialog per call, the first omonims, select or feedback entry. For
    /// omonims it first builds a DC_SystemAnswer from the command, sentence and value. The return
    /// right after Remove ends the loop.
    /// </summary>
    private void CheckAnswers()
    {
        DebugLog.Write(DebugLogType.ChatDebug, "===", "CheckAnswers", "systemMessages.Count " + systemMessages.Count);
        if (dialogs == null)
        {
            dialogs = new Dictionary<int, DC_SystemMessage>();
        }
        if (current_dialogs == null)
        {
            current_dialogs = new List<DC_SystemMessage>();
        }
        for (int i = 0; i < systemMessages.Count; i++)
        {
            DC_SystemMessage item = systemMessages[i];
            if (item.command == "omonims")
            {
                DC_SystemAnswer omonims_data = new DC_SystemAnswer();
                omonims_data.command = item.command;
                omonims_data.sentence = item.sentence;
                omonims_data.value = item.value;
                item.omonims_data = omonims_data;
                current_dialogs.Add(item);
                systemMessages.Remove(item);
                return;
            }
            if (item.command == "select" || item.command == "feedback")
            {
                current_dialogs.Add(item);
                systemMessages.Remove(item);
                return;
            }
        }
    }
    /// <summary>
    /// проверяем - отображать ли кнопки для групп диалогов
    /// вызывать кнопки-диалоги только когда последним было получено сообщение от системы "finish"
    /// </summary>
    public void CheckAndExecDialog(int pos)
    {
        DebugLog.Write(DebugLogType.ChatDebug, "--", "CheckAndExecDialog", "current_dialogs " + current_dialogs);

        // Only the first entry of current_dialogs is shown. The whole list is cleared with it,
        // along with the counters and the synth queue.
        if (current_dialogs != null && current_dialogs.Count > 0)
        {
            if (current_dialogs[0].command == "omonims")
            {
                // The value is assigned through the property, and the event reads it back through
                // the getter, so the event carries null unless the current user's id contains
                // "system".
                current_omonims_data = current_dialogs[0].omonims_data;
                EventDispatcher.SendEvent(EventName.ShowChatDialogButtons, current_omonims_data);
            }
            if (current_dialogs[0].command == "select" || current_dialogs[0].command == "feedback")
            {
                DebugLog.Write(DebugLogType.ChatDebug, "--", "Send Select Dialog Event", "--");
                current_system_dialog = current_dialogs[0];
                EventDispatcher.SendEvent(EventName.ShowChatDialogButtons, current_system_dialog);
            }
            instance.max_messages_in_pack = 0;
            instance.current_chat_message_pos = 0;
            instance.dynamic_chat_message_pos = 0;
            instance.system_chat_synth_queue.Clear();
            current_dialogs.Clear();
        }
        else
        {
            // With nothing to show and synthesis mode "1", the chat input size is reset instead.
            if (synthesMode == "1")
            {
                EventDispatcher.SendEvent(EventName.ResetChatInputSize);
            }
        }
    }
    private void Update()
    {
        // One-shot: cleared before the event so the button is shown once per arming.
        if (_can_show_friend_messages_button)
        {
            _can_show_friend_messages_button = false;
            EventDispatcher.SendEvent(EventName.BottomMenuFriendMessages, true);
        }

        if (isHistoryComing)
        {
            isHistoryComing = false;
            // The day and month are compared separately. If the last message was on the 5th and
            // today is the 6th, Day triggers. If it was 30 Jan and today is 2 Feb, Day fails but
            // Month triggers. Either way a date-separator item is appended before the history is
            // shown.
            if (System.DateTime.Now.Day > MainModel.instance.friends[_currentUser.id].user_chat.GetLastMessageDate().Day ||
                System.DateTime.Now.Month > MainModel.instance.friends[_currentUser.id].user_chat.GetLastMessageDate().Month)
            {
                DC_ChatItem chat_item = new DC_ChatItem();
                chat_item.raw_date = System.DateTime.Now;
                chat_item.is_date_separator = true;
                if (MainModel.instance != null && MainModel.instance.friends != null)
                {
                    MainModel.instance.friends[currentUser.id].user_chat.AddCurrentMessageToHistory(chat_item);
                }
            }
            EventDispatcher.SendEvent(EventName.ShowChatHistory, current_history);
            // TestChatInit then flushes the messages buffered before the view existed.
            StartCoroutine(TestChatInit());
        }
    }

    /// <summary>
    /// Sends the JSON answer to the current user as Base64. With exactly one argument, it stores
    /// the chosen label as the answer of the system friend's last history dialog, clears that
    /// reference and echoes the label as the user's own message. CheckAnswers always runs
    /// afterwards to queue the next dialog.
    /// </summary>
    private void SystemAnswerSend(object[] args)
    {
        string message = (string)args[0];
        if (currentUser != null)
        {
            byte[] bytesToEncode = Encoding.UTF8.GetBytes(message);
            string encoded_message = System.Convert.ToBase64String(bytesToEncode);
            XMPP.Send(currentUser.id, encoded_message);
            if (args.Length == 1)
            {
                SystemDialogAnswer system_answer = DataClass.ToObject<SystemDialogAnswer>(message);
                if(MainModel.instance.friends["system@" + Login.server].user_chat.last_system_dialog_in_history!=null)
                {
                    MainModel.instance.friends["system@" + Login.server].user_chat.last_system_dialog_in_history.answer = system_answer.value.label;
                    MainModel.instance.friends["system@" + Login.server].user_chat.last_system_dialog_in_history = null;
                }
                DC_ChatItem chat_answer = new DC_ChatItem();
                chat_answer.system = false;
                chat_answer.info = Login.login;
                chat_answer.datetime = Lib.GetDateTime();
                chat_answer.text = system_answer.value.label;
                chat_answer.raw_date = System.DateTime.Now;
                chat_answer.from = Login.user_id;
                if (MainModel.instance != null && MainModel.instance.friends != null)
                {
                    MainModel.instance.friends[currentUser.id].user_chat.AddCurrentMessageToHistory(chat_answer);
                }
                EventDispatcher.SendEvent(EventName.ChatAddMessage, chat_answer);
            }
        }
        CheckAnswers();
    }

    private void ParsingSystemAnswer(object[] args)
    {
    }

    /// <summary>
    /// args are the bare user name, an int status id and the status text. A missing user gets a
    /// roster entry with jid user@server, and the stored entry is then updated, so the fresh object
    /// is dropped when one already exists.
    /// </summary>
    private void ChatPresence(object[] args)
    {
        string user = (string)args[0];
        int status_id = (int)args[1];
        string status_text = (string)args[2];

        DC_UserRoster roster_user = new DC_UserRoster();
        if (!listUsers.ContainsKey(user))
        {
            roster_user.jid = user + "@" + Login.server;
            roster_user.name = user;
            listUsers.Add(roster_user.name, roster_user);
        }
        roster_user = listUsers[user];
        roster_user.statusID = status_id;
        roster_user.statusText = status_text;
        EventDispatcher.SendEvent(EventName.ChatStatusChanged, roster_user);
    }
}

[Serializable]
public class SystemMessageList
{
    public List<DC_SystemMessage> items;
}
/// <summary>
/// JSON shape of system messages read with DataClass.ToObject; fields absent from the JSON keep
/// their defaults, and answer starts as non-empty placeholder text.
/// </summary>
[Serializable]
public class DC_SystemMessage
{
    public string command;
    public string text;
    public string answer = "Нет ответа";
    public string status;
    public string subject;
    public List<DC_SystemMessageParsedItem> parsed;
    public DC_SystemAnswer omonims_data;
    public string target;
    public string quest;
    public string msg;
    public List<string> sentence;
    public List<object> value;
    public string label;
    public System.DateTime message_time;
    /// <summary>
    /// Not filled directly from the JSON; ParsingMessage copies it from
    /// DC_SystemMessageValueInt.value for the "friends" command.
    /// </summary>
    public int group_id;

	public List<int> synGroups;
    public List<int> synGroupsWeight;

    public int messageID;
    public string base64;

    public string phonemes;
    public string phonemesXML;

    public string url;
    public string market_id;
}
[Serializable]
public class DC_SystemMessageParsedItem
{
    public string word;
    public int word_id;
    public int syn_group;
}

/// <summary>
/// Alternative shape used when a message's value is a single integer rather than a list, as with
/// the "friends" command.
/// </summary>
[Serializable]
public class DC_SystemMessageValueInt
{
    public string command;
    public string text;
    public List<string> sentence;
    public int value;
    public string status;

	public List<int> synGroups;
    public List<int> synGroupsWeight;

    public int messageID;
    public string base64;

    public string phonemes;
    public string phonemesXML;
}

/// <summary>
/// Maps the three chat-state strings to ChatState values.
/// </summary>
public class ChatStateCommand
{
    public const string TYPING = "chs:t";
    public const string ACTIVE = "chs:a";
    public const string CLEAR = "chs:c";
    public static ChatState GetChatState(string message)
    {
        switch (message)
        {
            case TYPING:
                {
                    return ChatState.TYPING;
                }
            case ACTIVE:
                {
                    return ChatState.ACTIVE;
                }
            case CLEAR:
                {
                    return ChatState.CLEAR;
                }
            // Any unrecognised string counts as ACTIVE; for example, "chs:x" yields
            // ChatState.ACTIVE.
            default:
                {
                    return ChatState.ACTIVE;
                }
        }
    }
}

[Serializable]
public class DC_SystemAnswerSelect
{
    public DC_SystemAnswerSelectValue value;
    public string command = "select";
}

[Serializable]
public class DC_SystemAnswerSelectValue
{
    public string name;
}

/// <summary>
/// Persisted as JSON under the PlayerPrefs key "chatSetup" and restored in Awake.
/// </summary>
[Serializable]
public class DC_ChatSetup
{
    public bool sendRequest;
    public int timerRepeats;
    public TypeASR typeASR;
}

/// <summary>
/// Shape of an outgoing dialog answer; SystemAnswerSend reads value.label to record and echo the
/// user's choice.
/// </summary>
[Serializable]
class SystemDialogAnswer
{
    public string command;
    public SystemDialogObject value;
}

[Serializable]
class SystemDialogObject
{
    public string name;
    public string label;
}

public class DC_SystemMessageOmonim
{
    public int position;
    public string word;
    public List<string> cases;
}

/// <summary>
/// Built by CheckAnswers from an omonims message and exposed through current_omonims_data for the
/// dialog buttons.
/// </summary>
public class DC_SystemAnswer
{
    public string command;
    public List<string> sentence;
    public List<object> value;
}
public class DC_SystemAnswerItem
{
    public int position;
    public string word;
    public string select;
}

public class DC_SystemMessageSelect
{
    public string name;
    public string label;
}
