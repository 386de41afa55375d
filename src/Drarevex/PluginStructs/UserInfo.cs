/*
 * Serializable user, friend and social-message data shared by login plugins and the game. UserInfo
 * and FriendInfo both extend BaseUserInfo's id, name, email and locale.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class BaseUserInfo
    {
        public string userId;
        public string userName;
        public string email;
        public string locale;
    }

    [Serializable]
    public class UserInfo : BaseUserInfo
    {
        public string userToken;
        public int status;

        /// <summary>
        /// Permissions are int codes, the same type that Login and ChangePermission take.
        /// </summary>
        public int[] userPermissions;
    }

    [Serializable]
    public class FriendInfo : BaseUserInfo
    {
        public string avatarURL;
    }

    [Serializable]
    public class FriendInfoList
    {
        /// <summary>
        /// Wraps the friend array in an object, which is the form FriendListCallback handlers
        /// receive.
        /// </summary>
        public FriendInfo[] friends;
    }

    [Serializable]
    public class PARAMSendSocialMessage
    {
        public string[] friendIds;
        public string title;
        public string message;
    }

    [Serializable]
    public class PARAMShareFeed
    {
        public string link;
        public string name;
        public string message;
        public string caption;
        public string description;
        public string picture;
        public int privacy;
    }
}
