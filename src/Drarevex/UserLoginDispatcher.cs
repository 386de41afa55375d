/*
 * Relays login, logout, permission, refresh and social results from plugins to game handlers. Each
 * Process method raises its matching event only when a handler is attached. It passes context,
 * plugin id and SDKError in the order it received them, plus a friend list or the ids of friends
 * messaged.
 */
using Drarevex.PluginStructs;

namespace Drarevex
{
    public class UserLoginDispatcher
    {
        /// <summary>
        /// SDK.Initialize creates its own UserLoginDispatcher, so handlers added to this static
        /// instance are separate from those on SDK.loginDispatcher.
        /// </summary>
        static private UserLoginDispatcher s_Instance = new UserLoginDispatcher();
        static public UserLoginDispatcher GetInstance()
        {
            return s_Instance;
        }
        public delegate void ResultCallback(string context, string pluginId, SDKError error);
        public delegate void FriendListCallback(string context, string pluginId, SDKError error, FriendInfoList list);
        /// <summary>
        /// Used by onSendMessageToFriend. Its last argument is the friendIds array given to
        /// ProcessSendMessageToFriend.
        /// </summary>
        public delegate void FriendOperationCallback(string context, string pluginId, SDKError error, string [] successFriendIds);
        /// <summary>
        /// Event For Login/Logout and Refresh UserInfo
        /// </summary>
        public event ResultCallback onLoginOver;
        public event ResultCallback onLogoutOver;
        public event ResultCallback onRefreshUserInfoOver;
        public event ResultCallback onChangePermissionOver;
        /// <summary>
        /// Event For Social
        /// </summary>
        public event FriendListCallback onGetInvitableFriends;
        public event FriendListCallback onGetGameFriends;
        /// <summary>
        /// Share results use the plain ResultCallback and carry no data beyond context, plugin id
        /// and error.
        /// </summary>
        public event ResultCallback onShareFeed;
        public event FriendOperationCallback onSendMessageToFriend;

        public void ProcessLoginOver(string context, string pluginId, SDKError error)
        {
            // Without a handler the result is dropped, because invoking a null delegate would
            // throw NullReferenceException.
            if (null != onLoginOver)
                onLoginOver(context, pluginId, error);
        }
        public void ProcessLogoutOver(string context, string pluginId, SDKError error)
        {
            if (null != onLogoutOver)
                onLogoutOver(context, pluginId, error);
        }

        /// <summary>
        /// Permission changes report through their own event, separate from onLoginOver.
        /// </summary>
        public void ProcessChangePermissionOver(string context, string pluginId, SDKError error)
        {
            if (null != onChangePermissionOver)
                onChangePermissionOver(context, pluginId, error);
        }

        public void ProcessRefreshUserInfoOver(string context, string pluginId, SDKError error)
        {
            if (null != onRefreshUserInfoOver)
                onRefreshUserInfoOver(context, pluginId, error);
        }
        public void ProcessGetInvitableFriends(string context, string pluginId, SDKError error, FriendInfoList list)
        {
            // The list is passed on as given, including when it is null.
            if (null != onGetInvitableFriends)
                onGetInvitableFriends(context, pluginId, error, list);
        }

        public void ProcessGetGameFriends(string context, string pluginId, SDKError error, FriendInfoList list)
        {
            if (null != onGetGameFriends)
                onGetGameFriends(context, pluginId, error, list);
        }

        public void ProcessShareFeed(string context, string pluginId, SDKError error)
        {
            if (null != onShareFeed)
                onShareFeed(context, pluginId, error);
        }

        public void ProcessSendMessageToFriend(string context, string pluginId, SDKError error, string [] friendIds)
        {
            if (null != onSendMessageToFriend)
                onSendMessageToFriend(context, pluginId, error, friendIds);
        }
    }
}
