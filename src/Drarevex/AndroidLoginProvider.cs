/*
 * Native login and social service. The user info comes from the Java caller as JSON; requests
 * answer later as LoginOver, LogoutOver, RefreshUserInfoOver, ChangePermissionOver, friend-list,
 * SendMessageToFriend and ShareFeed messages.
 */
using Drarevex.PluginStructs;
using UnityEngine;

namespace Drarevex
{
    /// <summary>
    /// Every call goes straight to the Java caller; unlike the ads provider, none checks HasPlugin
    /// first.
    /// </summary>
    public class AndroidLoginProvider : AndroidServiceProvider, IUserLogin
    {
        public AndroidLoginProvider(AndroidJavaObject caller, PluginDefine[] plugins) : base(caller, plugins)
        {}

        public UserInfo GetUserInfo()
        {
            // Decode gives null for an empty or null reply, so the result can be null.
            return Decode<UserInfo>(m_Caller.Call<string>("getUserInfo"));
        }

        public int GetUserLoginStatus()
        {
            // Returns the raw int; Enumerators.ELoginStatus names 0 as NeverLogin and 2 as Valid.
            return m_Caller.Call<int>("getUserLoginStatus");
        }

        public void Login(string context, int[] allPermission)
        {
            // allPermission holds Enumerators.Permission codes as ints; the outcome arrives later
            // as a LoginOver message.
            m_Caller.Call("login", context, allPermission);
        }

        public void RefreshUserInfo(string context)
        {
            m_Caller.Call("refreshUserInfo", context);
        }

        public void ChangePermission(string context, int[] allPermission)
        {
            m_Caller.Call("changePermission", context, allPermission);
        }

        public void Logout(string context)
        {
            m_Caller.Call("logout", context);
        }

        public string GetAvatarURL(string userId, int preferedWidth, int preferedHeight)
        {
            // Answers synchronously; the width and height are passed through unchanged as
            // preferences.
            return m_Caller.Call<string>("getAvatarURL", userId, preferedWidth, preferedHeight);
        }

        public void GetInvitableFriends(string context)
        {
            // Returns nothing; the list comes back later as a message carrying this context.
            m_Caller.Call("getInvitableFriends", context);
        }

        public void GetGameFriends(string context)
        {
            m_Caller.Call("getGameFriends", context);
        }

        public void SendMessageToFriends(PARAMSendSocialMessage message, string context)
        {
            // Serialized with JsonUtility, so only the fields Unity can serialize reach the Java
            // side.
            m_Caller.Call("sendMessageToFriends", JsonUtility.ToJson(message), context);
        }

        public void ShareFeed(PARAMShareFeed param, string context)
        {
            m_Caller.Call("shareFeed", JsonUtility.ToJson(param), context);
        }
    }
}
