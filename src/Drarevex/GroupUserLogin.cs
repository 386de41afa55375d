/*
 * Routes login and social calls to the IUserLogin plugins yielded by IterateWithFilter under
 * PluginFilter. Status and user-info queries take the first provider's answer, and GetAvatarURL
 * takes the first non-empty one. Action calls such as Login, Logout and ShareFeed go to every
 * provider with the same context and return nothing.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;

namespace Drarevex
{
    public class GroupUserLogin : GroupServiceProvider, IUserLogin
    {
        public UserInfo GetUserInfo()
        {
            IEnumerator<IUserLogin> enumerator = IterateWithFilter<IUserLogin>(PluginFilter);
            while (enumerator.MoveNext())
            {
                // Only the first provider is asked, and its result is returned even when null.
                // With no providers, null is returned.
                return enumerator.Current.GetUserInfo();
            }
            return null;
        }

        public int GetUserLoginStatus()
        {
            IEnumerator<IUserLogin> enumerator = IterateWithFilter<IUserLogin>(PluginFilter);
            while(enumerator.MoveNext())
            {
                return enumerator.Current.GetUserLoginStatus();
            }
            // With no provider, the result is UserLoginStatus.Error cast to int.
            return (int)UserLoginStatus.Error;
        }

        public void Login(string context, int[] allPermission)
        {
            IEnumerator<IUserLogin> enumerator = IterateWithFilter<IUserLogin>(PluginFilter);
            while (enumerator.MoveNext())
            {
                // Every provider receives the same context and the same permission array. The
                // array reference is shared, so a provider that changes it affects the providers
                // after it.
                enumerator.Current.Login(context, allPermission);
            }
        }

        public void RefreshUserInfo(string context)
        {
            IEnumerator<IUserLogin> enumerator = IterateWithFilter<IUserLogin>(PluginFilter);
            while (enumerator.MoveNext())
            {
                // Each provider refreshes with the same context, but GetUserInfo still reads only
                // the first provider.
                enumerator.Current.RefreshUserInfo(context);
            }
        }

        public void ChangePermission(string context, int[] allPermission)
        {
            IEnumerator<IUserLogin> enumerator = IterateWithFilter<IUserLogin>(PluginFilter);
            while (enumerator.MoveNext())
            {
                enumerator.Current.ChangePermission(context, allPermission);
            }
        }

        public void Logout(string context)
        {
            IEnumerator<IUserLogin> enumerator = IterateWithFilter<IUserLogin>(PluginFilter);
            while (enumerator.MoveNext())
            {
                enumerator.Current.Logout(context);
            }
        }

        public string GetAvatarURL(string userId, int preferedWidth, int preferedHeight)
        {
            IEnumerator<IUserLogin> enumerator = IterateWithFilter<IUserLogin>(PluginFilter);
            while(enumerator.MoveNext())
            {
                string avatarURL = enumerator.Current.GetAvatarURL(userId, preferedWidth, preferedHeight);
                // Empty or null URLs fall through to the next provider. If A gives "" and B gives
                // "u", the result is "u". With no usable answer, the result is empty.
                if (!string.IsNullOrEmpty(avatarURL))
                    return avatarURL;
            }
            return string.Empty;
        }

        public void GetInvitableFriends(string context)
        {
            IEnumerator<IUserLogin> enumerator = IterateWithFilter<IUserLogin>(PluginFilter);
            while (enumerator.MoveNext())
            {
                enumerator.Current.GetInvitableFriends(context);
            }
        }

        public void GetGameFriends(string context)
        {
            IEnumerator<IUserLogin> enumerator = IterateWithFilter<IUserLogin>(PluginFilter);
            while (enumerator.MoveNext())
            {
                enumerator.Current.GetGameFriends(context);
            }
        }

        public void SendMessageToFriends(PARAMSendSocialMessage message, string context)
        {
            IEnumerator<IUserLogin> enumerator = IterateWithFilter<IUserLogin>(PluginFilter);
            while(enumerator.MoveNext())
            {
                enumerator.Current.SendMessageToFriends(message, context);
            }
        }

        public void ShareFeed(PARAMShareFeed param, string context)
        {
            IEnumerator<IUserLogin> enumerator = IterateWithFilter<IUserLogin>(PluginFilter);
            while(enumerator.MoveNext())
            {
                // As with Login, every provider receives the same share parameters.
                enumerator.Current.ShareFeed(param, context);
            }
        }
    }
}
