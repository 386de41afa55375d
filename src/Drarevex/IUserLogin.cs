/*
 * Login and social service. Requests answer later through SDK.loginDispatcher with the caller's
 * context; the getters answer at once.
 */
using Drarevex.PluginStructs;

namespace Drarevex
{
    public interface IUserLogin : IServiceProvider
    {
        UserInfo GetUserInfo();
        int GetUserLoginStatus();
        void Login(string context, int[] allPermission);
        void RefreshUserInfo(string context);
        void ChangePermission(string context, int[] allPermission);
        void Logout(string context);
        string GetAvatarURL(string userId, int preferedWidth, int preferedHeight);
        void GetInvitableFriends(string context);
        void GetGameFriends(string context);
        void SendMessageToFriends(PARAMSendSocialMessage message, string context);
        void ShareFeed(PARAMShareFeed param, string context);
    }
}
