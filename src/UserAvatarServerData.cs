/*
 * Serializable shapes for avatar server JSON: a user list under 'response' with usernames and
 * avatar hashes, a plain string response, and a received avatar with its hash.
 */
using System;
using System.Collections.Generic;

[Serializable]
    public class UserAvatarServerArray
    {
        public List<UserAvatarServerData> response;
    }
    [Serializable]
    public class UserAvatarServerData
    {
        public string avatarhash;
        public string big_avatarhash;
        public string mini_avatarhash;
        public string username;
    }
    [Serializable]
    public class UserAvatarServerResponse
    {
        public string response;
    }
    [Serializable]
    public class UserAvatarServerRecieveData
    {
        public string avatar;
        public string avatarHash;
    }
