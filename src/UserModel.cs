/*
 * Wraps one contact's DC_User together with two chat models, manages that contact's avatar, and
 * orders contacts in a list through CompareTo. Init must run first: it creates both chat models,
 * loads a stored avatar and subscribes to job results. UpdateAvatarHash decides whether a new
 * avatar is needed and queues a server request. The reply arrives as a JobResult event, which
 * every UserModel receives and filters by user name before decoding, saving and announcing the
 * avatar.
 */
using UnityEngine;
using System;

public class UserModel : IComparable<UserModel>
{
    public DC_User user_info;
    private DC_UserInfo user_extend_info;
    /// <summary>
    /// Older chat model, built from the full id; it is the only one Purge releases.
    /// </summary>
    private ChatModel _user_chat;
    /// <summary>
    /// Chat model exposed as user_chat, built from the id's local part.
    /// </summary>
    private ChatModelV2 _new_chat;

    public UserModel()
    {

    }

    public void Purge()
    {
        if (_user_chat != null)
        {
            _user_chat.Purge();
        }
    }

    /// <summary>
    /// Null until Init runs; CompareTo relies on it for the last message and the unread count.
    /// </summary>
    public ChatModelV2 user_chat
    {
        get
        {
            return _new_chat;
        }
    }

    public void UpdateUserInfo(DC_User info)
    {
        user_info = info;
    }

    /// <summary>
    /// For an id such as 'name@host', ChatModelV2 gets 'name' while ChatModel gets the whole id.
    /// </summary>
    public void Init(DC_User info)
    {
        user_info = info;
        _new_chat = new ChatModelV2();
        _new_chat.Init(info.id.Split('@')[0]);
        _user_chat = new ChatModel();
        _user_chat.Init(info.id);
        user_info.avatar = FileSaver.GetUserAvatar(info.id);

        // Registered on each Init call; Purge does not remove it.
        EventDispatcher.Add(EventName.JobResult, JobResult);
    }

    public void UpdateAvatarHash(string mini_avatar_hash, string big_avatar_hash)
    {
        // System contacts always use the first bundled system avatar and skip the server, but the
        // loaded event is still sent.
        if (user_info.info.status == UserStatus.System)
        {
            user_info.avatar = new CustomImage(50, 50);
            user_info.avatar.image_bytes = UserData.instance.system_avatars[0].GetRawTextureData();
            user_info.avatar.sprite = Sprite.Create(UserData.instance.system_avatars[0],
                                                    new Rect(0f, 0f, UserData.instance.system_avatars[0].width, UserData.instance.system_avatars[0].height),
                                                    new Vector2(0, 0));
            user_info.avatar.can_use = true;
            EventDispatcher.SendEvent(EventName.UserAvatarLoadedFromServer, user_info.id);
            return;
        }
        // A stored avatar whose hash matches the mini hash is reused; a mismatch or a missing
        // avatar queues a download.
        if (user_info.avatar != null)
        {
            if (user_info.avatar.image_hash != mini_avatar_hash)
            {
                LoadAvatarFromServer();
            }
            else
            {
                user_info.avatar.can_use = true;
            }
        }
        else
        {
            LoadAvatarFromServer();
        }
    }

    public void GetBigAvatarFromLocal()
    {

    }
    public void SaveBigAvatarToLocal(Sprite spr)
    {
        user_info.big_avatar = new CustomImage(50, 50);
        user_info.big_avatar.sprite = spr;
    }

    private void LoadAvatarFromServer()
    {
        QueueServerRequestData request = new QueueServerRequestData();
        request.queueAgent = Agent.NODE_JS_AGENT;
        request.queueMethod = Method.GET_AVATAR;
        // The key is a JSON object naming the id's local part, and JobResult matches replies
        // against it.
        request.queueKey = "{\"username\":\"" + user_info.id.Split('@')[0] + "\"}";
        request.timeout = 0.1f;
        MainModel.instance.AddQueueRequest(request);
    }

    public void CreateAndSaveLocalAvatarFromServerData(string data)
    {
        // Empty data is ignored. Otherwise the base64 text becomes the avatar bytes, which are
        // saved under the user's id and announced; invalid base64 throws here.
        if (data != string.Empty)
        {
            user_info.avatar = new CustomImage(50, 50);
            user_info.avatar.image_bytes = Convert.FromBase64String(data);
            user_info.avatar.can_use = true;
            FileSaver.SaveImage(user_info.avatar, user_info.id);
            EventDispatcher.SendEvent(EventName.UserAvatarLoadedFromServer, user_info.id);
        }
    }

    /// <summary>
    /// Every UserModel receives every job result, so only avatar replies whose request JSON names
    /// this user's name are applied.
    /// </summary>
    void JobResult(object[] args)
    {
        DC_Job job = (DC_Job)args[0];


        if (job.method.agentName == Agent.NODE_JS_AGENT)
        {
            if (job.method.name == Method.GET_AVATAR)
            {
                string response_json = Caltevex.Lib.DecodeJsonString(job.result);
                string request_json = Caltevex.Lib.DecodeJsonString(job.method.args[0].value);

                if (request_json.Contains("\"username\":\"" + user_info.name + "\""))
                {
                    UserAvatarServerResponse serverResponse = DataClass.ToObject<UserAvatarServerResponse>(response_json);
                    CreateAndSaveLocalAvatarFromServerData(serverResponse.response);
                }
            }
        }

    }

    /// <summary>
    /// Sorts newest first: every time-based branch returns obj_time.CompareTo(iam_time), so a later
    /// time for this entry gives -1. Date strings have their last character cut before parsing, and
    /// a missing time stays at the minimum.
    /// </summary>
    public int CompareTo(UserModel obj)
    {
        DateTime iam_time = DateTime.MinValue;
        DateTime obj_time = DateTime.MinValue;
        if (user_info.info.status == UserStatus.Request_In ||
            user_info.info.status == UserStatus.Request_Out ||
            user_info.info.status == UserStatus.Remove
           )
        {
            // Against a friend or system contact, this entry's own date is compared with the
            // other's last message time, or with its date when there is no message.
            if (obj.user_info.info.status == UserStatus.Friend || obj.user_info.info.status == UserStatus.System)
            {
                if (user_info.info.date != null)
                {
                    iam_time = System.DateTime.Parse(user_info.info.date.Substring(0, user_info.info.date.Length - 1)).ToLocalTime();
                }
                if (obj.user_chat.GetLastChatMessage() != null)
                {
                    obj_time = obj.user_chat.GetLastChatMessage().raw_date;
                }
                else if (obj.user_info.info.date != null)
                {
                    obj_time = DateTime.Parse(obj.user_info.info.date.Substring(0, obj.user_info.info.date.Length - 1)).ToLocalTime();
                }
                return obj_time.CompareTo(iam_time);
            }
            else
            {
                // Two request or removed contacts are compared by their dates alone, and one
                // without a date sorts after.
                if (user_info.info.date != null)
                    iam_time = System.DateTime.Parse(user_info.info.date.Substring(0, user_info.info.date.Length - 1)).ToLocalTime();
                if (obj.user_info.info.date != null)
                    obj_time = System.DateTime.Parse(obj.user_info.info.date.Substring(0, obj.user_info.info.date.Length - 1)).ToLocalTime();
                return obj_time.CompareTo(iam_time);
            }
        }
        else if (obj.user_info.info.status == UserStatus.Request_In ||
            obj.user_info.info.status == UserStatus.Request_Out ||
            obj.user_info.info.status == UserStatus.Remove
           )
        {
            // This entry is a friend or system contact and the other is a request or removed
            // contact: this entry's last message, or else its date, is compared with the other's
            // date.
            if (user_chat.GetLastChatMessage() != null)
            {
                iam_time = user_chat.GetLastChatMessage().raw_date;
            }
            else if (user_info.info.date != null)
            {
                iam_time = System.DateTime.Parse(user_info.info.date.Substring(0, user_info.info.date.Length - 1)).ToLocalTime();
            }
            if (obj.user_info.info.date != null)
            {
                obj_time = System.DateTime.Parse(obj.user_info.info.date.Substring(0, obj.user_info.info.date.Length - 1)).ToLocalTime();
            }

            return obj_time.CompareTo(iam_time);
        }
        else
        {
            // Both are regular contacts. One with neither a message nor a date goes after, and
            // next, entries with unread messages go first.
            if (user_chat.GetLastChatMessage() == null && user_info.info.date == null)
            {
                return 1;
            }
            else
            {
                if (obj.user_chat.GetLastChatMessage() == null && obj.user_info.info.date == null)
                {
                    return -1;
                }
                else
                {
                    //смотрим на непрочитанные!
                    if (user_chat.unread_messages_count != 0 && obj.user_chat.unread_messages_count == 0)
                    {
                        return -1;
                    }
                    else
                    {
                        if (obj.user_chat.unread_messages_count > 0 && user_chat.unread_messages_count == 0)
                        {
                            return 1;
                        }
                        else
                        {
                            // Otherwise the latest message, or else the date, decides. Example:
                            // this entry at 10:00 and the other at 12:00 gives 1, so this one
                            // sorts after.
                            if (user_chat.GetLastChatMessage() != null)
                            {
                                iam_time = user_chat.GetLastChatMessage().raw_date;
                            }
                            else if (user_info.info.date != null)
                            {
                                iam_time = DateTime.Parse(user_info.info.date.Substring(0, user_info.info.date.Length - 1));
                            }
                            if (obj.user_chat.GetLastChatMessage() != null)
                            {
                                obj_time = obj.user_chat.GetLastChatMessage().raw_date;
                            }
                            else if (obj.user_info.info.date != null)
                            {
                                obj_time = DateTime.Parse(obj.user_info.info.date.Substring(0, obj.user_info.info.date.Length - 1));
                            }

                            return obj_time.CompareTo(iam_time);
                        }
                    }
                }
            }
        }
    }
}
