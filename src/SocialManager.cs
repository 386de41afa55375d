/*
 * Wraps the SDK's login service for social features: login and logout, cached user info,
 * permission checks and requests, friend lists, invitations, messages, feed shares and a share
 * cooldown. Each request goes to the login service tagged with a context string. Results return
 * asynchronously through dispatcher events that Init subscribes to, and each handler matches its
 * context and invokes a one-shot callback field. Init must run before Login, since OnLoggedIn
 * checks events against the context Init stores. User info and both friend lists are cached here
 * and cleared on logout, while a granted permission clears only the user info.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Drarevex;
using Drarevex.PluginStructs;
using UnityEngine;

public class SocialManager : Singleton <SocialManager>
{
    /// <summary>
    /// Result code passed to friend-list and share callbacks when the needed permission is missing.
    /// </summary>
    public static readonly int CODE_NO_PERMISSION = 779;
    public static readonly int CODE_SHARE_CLOSED = 800;
    
    /// <summary>
    /// Context strings tag each SDK request so the shared dispatcher events reach the right
    /// handler; invites and plain messages use the same send call and are told apart only by
    /// CONTEXT_INVITE_FRIENDS versus CONTEXT_SEND_MESSAGE.
    /// </summary>
    public readonly string CONTEXT_USER_INFO = "context_user_info";
    public readonly string CONTEXT_REQ_PERMISSION = "context_req_permission";
    public readonly string CONTEXT_INVITABLE_FRIENDS = "context_invited_friends";
    public readonly string CONTEXT_GAME_FRIENDS = "context_game_friends";
    public readonly string CONTEXT_INVITE_FRIENDS = "context_invite_friends";
    public readonly string CONTEXT_SEND_MESSAGE = "context_send_message";
    public readonly string CONTEXT_SEND_FEED = "context_send_feed";
    /// <summary>
    /// Local storage key holding 1 once SaveSocialData has run; hasSocialAccount reads it.
    /// </summary>
    public readonly string KEY_SOCIAL_FLAG = "key_social_flag";

    private string context;
    /// <summary>
    /// Each pending callback lives in a single slot, so a second request of the same kind before
    /// the first completes replaces the earlier callback. Each slot is cleared after it fires, so
    /// it runs once.
    /// </summary>
    private Action <bool> onLoggedIn;
    private Action <bool, string> onPermissionRequested;
    private Action <int, List <FriendInfo>> onGetInvitableFriends;
    private Action <int, List <FriendInfo>> onGetGameFriends;
    private Action<int, string[]> onFriendsInvited;
    private Action<int, string[]> onMessageSent;
    private Action<int, string> onShareFeed;

    private bool isInited;
    private UserInfo m_UserInfo;
    private List <FriendInfo> m_GameFriends;
    private List <FriendInfo> m_InvitableFriends;
    /// <summary>
    /// Time of the last successful share as returned by Utils.TotalSeconds; 0 means no cooldown is
    /// running.
    /// </summary>
    private long m_LastShareTime;
    /// <summary>
    /// While set, IsShareInCD reports a cooldown regardless of the timer.
    /// </summary>
    private bool m_UnCheckShare; //通过ShareFeed接口分享没有检测分享CD

    public void Init(string context)
    {
        // Repeat calls are ignored, which also keeps the dispatcher handlers from being subscribed
        // twice and running twice per event.
        if (isInited)
            return;

        isInited = true;
        this.context = context;

        SDK.GetInstance().loginDispatcher.onLoginOver += OnLoggedIn;
        SDK.GetInstance().loginDispatcher.onLogoutOver += OnLoggedOut;
        SDK.GetInstance().loginDispatcher.onRefreshUserInfoOver += OnUserInfoRefreshed;
        SDK.GetInstance().loginDispatcher.onChangePermissionOver += OnPermissionChanged;
        SDK.GetInstance().loginDispatcher.onGetInvitableFriends += OnGetInvitableFriends;
        SDK.GetInstance().loginDispatcher.onGetGameFriends += OnGetGameFriends;
        SDK.GetInstance().loginDispatcher.onSendMessageToFriend += OnMessageSent;
        SDK.GetInstance().loginDispatcher.onShareFeed += OnShareFeed;
    }

    public void Login(Action <bool> onFinished)
    {
        // Requests the fixed permission set 1, 2 and 4. The stored callback fires from OnLoggedIn
        // on failure, or from OnUserInfoRefreshed once user info has been fetched.
        var permissions = new List <int>();
        permissions.Add(1);
        permissions.Add(2);
        permissions.Add(4);
        onLoggedIn = onFinished;
        SDK.GetInstance().loginService.Login(context, permissions.ToArray());
    }

    public void Logout()
    {
        // No logout request is sent when not logged in.
        if (!IsLoggedIn())
            return;

        SDK.GetInstance().loginService.Logout(context);
    }

    public bool IsLoggedIn()
    {
        // Logged in means the login service exists and reports status 2; GetUserInfo uses the same
        // test before fetching.
        return SDK.GetInstance().loginService != null &&
            SDK.GetInstance().loginService.GetUserLoginStatus() == 2;
    }

    public bool hasSocialAccount()
    {
        // Only SaveSocialData sets this flag; SaveSocialDataSilent leaves it alone, and nothing
        // here clears it.
        return LocalStorage.GetInt(KEY_SOCIAL_FLAG, 0) == 1;
    }

    public string Token
    {
        get
        {
            var ret = GetUserInfo();
            // Null when there is no user info, for example before login has completed.
            return ret == null ? null : ret.userToken;
        }
    }

    #region User infomation

    public UserInfo GetUserInfo()
    {
        // Fetches lazily and keeps the result until OnLoggedOut or a granted permission in
        // OnPermissionChanged clears it; when logged out with nothing cached it returns null.
        if (m_UserInfo == null && SDK.GetInstance().loginService != null &&
            SDK.GetInstance().loginService.GetUserLoginStatus() == 2)
            m_UserInfo = SDK.GetInstance().loginService.GetUserInfo();
        return m_UserInfo;
    }

    public void HasPermission(int permission, Action <bool, string> callback)
    {
        var ret = GetUserInfo();
        // The check runs against the cached permission list with no SDK round trip, so the
        // callback fires before this method returns.
        if (ret != null)
            HasPermissionLocal(permission, callback);
        else
            callback(false, null);
    }

    private void HasPermissionLocal(int permission, Action <bool, string> callback)
    {
        // Status stays empty in both outcomes; only OnPermissionChanged produces a non-empty
        // status.
        var status = string.Empty;
        var info = GetUserInfo();
        if (info != null && Utils.ArrayFindIndex(info.userPermissions, (obj) =>
        {
            return obj == permission;
        }) >= 0)
        {
            if (callback != null)
                callback(true, status);
        }
        else
        {
            if (callback != null)
                callback(false, status);
        }
    }

    public void RequestPermission(int permission, Action <bool, string> callback)
    {
        // If the permission is already held, the callback fires at once with true; otherwise a
        // change request is sent and the answer arrives through OnPermissionChanged.
        HasPermission(permission, (ret, status) =>
        {
            if (ret)
                callback(true, null);
            else
            {
                if (status == "declined")
                    return;
                _RequestPermission(permission, callback);
            }
        });
    }

    private void _RequestPermission(int permission, Action <bool, string> callback)
    {
        // Overwrites any pending permission callback, so overlapping requests report only to the
        // latest caller.
        onPermissionRequested = callback;
        var permissions = new List <int>();
        permissions.Add(permission);
        SDK.GetInstance().loginService.ChangePermission(CONTEXT_REQ_PERMISSION, permissions.ToArray());
    }

    public void GetInvitableFriends(Action <int, List <FriendInfo>> callback)
    {
        // A cached list is returned with code 0 and no new request. It stays until logout, though
        // successful invites trim it in OnMessageSent.
        if (m_InvitableFriends != null)
        {
            callback(0, m_InvitableFriends);
            return;
        }

        if (!IsLoggedIn())
        {
            // Code 10 tells the caller the user is not logged in.
            callback(10, null);
            return;
        }

        // Permission 4 gates the fetch; without it the callback gets CODE_NO_PERMISSION. With it,
        // the callback waits in onGetInvitableFriends until OnGetInvitableFriends delivers the
        // list.
        HasPermission(4, (ret, status) =>
        {
            if (ret)
            {
                onGetInvitableFriends = callback;
                SDK.GetInstance().loginService.GetInvitableFriends(CONTEXT_INVITABLE_FRIENDS);
            }
            else
                callback(CODE_NO_PERMISSION, null);
        });
    }

    public void GetGameFriends(Action <int, List <FriendInfo>> callback)
    {
        // Same flow as GetInvitableFriends: cache first, code 10 when logged out, permission 4
        // required, and OnGetGameFriends delivers the result.
        if (m_GameFriends != null)
        {
            callback(0, m_GameFriends);
            return;
        }

        if (!IsLoggedIn())
        {
            callback(10, null);
            return;
        }

        HasPermission(4, (ret, status) =>
        {
            if (ret)
            {
                onGetGameFriends = callback;
                SDK.GetInstance().loginService.GetGameFriends(CONTEXT_GAME_FRIENDS);
            }
            else
                callback(CODE_NO_PERMISSION, null);
        });
    }

    public string GetAvatarURL(string userId, int preferedWidth, int preferedHeight)
    {
        return SDK.GetInstance().loginService.GetAvatarURL(userId, preferedWidth, preferedHeight);
    }

    public void InviteFriends(List<string> friends, string message, Action<int, string[]> callback)
    {
        // Same SDK send call as SendMessageToFriends; only the context differs, and OnMessageSent
        // uses it to also prune the invitable cache.
        onFriendsInvited = callback;
        var param = new PARAMSendSocialMessage();
        param.friendIds = friends.ToArray();
        param.message = message;
        SDK.GetInstance().loginService.SendMessageToFriends(param, CONTEXT_INVITE_FRIENDS);
    }

    public void SendMessageToFriends(List<string> friends, string message, Action<int, string[]> callback)
    {
        onMessageSent = callback;
        var param = new PARAMSendSocialMessage();
        param.friendIds = friends.ToArray();
        param.message = message;
        SDK.GetInstance().loginService.SendMessageToFriends(param, CONTEXT_SEND_MESSAGE);
    }
    
    /// <summary>
    /// 分享链接，不用进行统一的CD和开关检查，自行添加检查
    /// </summary>
    public void ShareFeed(string url, string message, Action<int, string> callback)
    {
        // Permission 3 is needed. When it is missing, it is requested, and on success the whole
        // method runs again so the share goes out through the granted branch. A refused request
        // reports CODE_NO_PERMISSION with the request status.
        HasPermission(3, (ret, status) =>
        {
            if (ret)
            {
                // Only link and message are filled; the other text fields are sent empty and
                // privacy is fixed at 1. OnShareFeed reports the result and starts the cooldown on
                // success.
                onShareFeed = callback;
                var param = new PARAMShareFeed();
                param.link = url;
                param.name = string.Empty;
                param.message = message;
                param.caption = string.Empty;
                param.description = string.Empty;
                param.picture = string.Empty;
                param.privacy = 1;
                SDK.GetInstance().loginService.ShareFeed(param, CONTEXT_SEND_FEED);
            }
            else
            {
                RequestPermission(3, (requestRet, requestStatus) =>
                {
                    if (requestRet)
                    {
                        ShareFeed(url, message, callback);
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(CODE_NO_PERMISSION, requestStatus);
                        }
                    }
                });
            }
        });
    }
    
    /// <summary>
    /// 是否可以分享
    /// </summary>
    public bool CanShare()
    {
        var ret = false;
        // All four must hold: sharing switched on in the global values, the required level passed,
        // online, and logged in.
        if (Globals.Instance.V.shareOpen == 1 && 
            Utils.IsPassLevel(Globals.Instance.V.shareOpenLevel) &&
            !LoginManager.Instance.IsOffline(false) &&
            SocialManager.Instance.IsLoggedIn())
        {
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// 是否分享限制CD中
    /// </summary>
    public bool IsShareInCD()
    {
        var ret = true;
        // Example with shareCDTime 300 and a last share at 1000: at 1200 the gap is 200, so the
        // cooldown is still running; at 1300 the gap is 300, so the time resets to 0 and the
        // cooldown ends.
        if (m_LastShareTime == 0)
        {
            ret = false;
        }
        else
        {
            if (Utils.TotalSeconds() - m_LastShareTime >= Globals.Instance.V.shareCDTime)
            {
                m_LastShareTime = 0;
                ret = false;
            }
        }
        
        // The unchecked flag overrides the timer and always reports a cooldown.
        if (m_UnCheckShare)
        {
            ret = true;
        }
        
        return ret;
    }

    public void SetUnCheckShare(bool isUnCheck)
    {
        m_UnCheckShare = isUnCheck;
    }
    
    /// <summary>
    /// 设置上次分享时间，需要分享成功后才能设置
    /// </summary>
    public void SetShareTime()
    {
        // Called by OnShareFeed after a successful share.
        m_LastShareTime = Utils.TotalSeconds();
    }
    #endregion
    
    /// <summary>
    /// 检查是否Fb账号登陆
    /// </summary>
    public bool CheckBind(bool isPopBind = false)
    {
        // Bound means logged in with a stored fbId; if either is missing this returns false, and
        // with isPopBind the login page is shown first.
        if (!IsLoggedIn() || 
            string.IsNullOrEmpty(SingletonPersistent<StorageManager>.Instance.GetStorage().basic.fbId))
        {
            if (isPopBind)
            {
                UIManager.Instance.ShowPageOnMsgBoxNode("Facebook/Prefabs/facebook_login");
            }
            return false;
        }

        return true;
    }

    public void SaveSocialData()
    {
        if (!IsLoggedIn())
            return;
        var ret = GetUserInfo();
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;

        // Only non-empty values that differ from storage are copied, so a blank field from the SDK
        // never wipes stored data.
        if (!string.IsNullOrEmpty(ret.userId) && storage.fbId != ret.userId) storage.fbId = ret.userId;
        if (!string.IsNullOrEmpty(ret.userName) && storage.fbName != ret.userName) storage.fbName = ret.userName;
        if (!string.IsNullOrEmpty(ret.email) && storage.fbEmail != ret.email) storage.fbEmail = ret.email;
        // Marks the device as having a social account for hasSocialAccount.
        LocalStorage.SetInt(KEY_SOCIAL_FLAG, 1);
    }

    public void SaveSocialDataSilent()
    {
        if (!IsLoggedIn())
            return;
        var ret = GetUserInfo();
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
        
        // Writes the underscore-prefixed members instead of fbId, fbName and fbEmail and leaves
        // the social flag unset; the copy rules match SaveSocialData.
        if (!string.IsNullOrEmpty(ret.userId) && storage.fbId != ret.userId) storage._fbId = ret.userId;
        if (!string.IsNullOrEmpty(ret.userName) && storage.fbName != ret.userName) storage._fbName = ret.userName;
        if (!string.IsNullOrEmpty(ret.email) && storage.fbEmail != ret.email) storage._fbEmail = ret.email;
    }

    public void PostPhoto(byte[] screenshot, String shareMsg = "")
    {
        // Without permission 3 the post is dropped with no callback. With it, the screenshot goes
        // up as multipart form data to me/photos, and failures are only logged.
        RequestPermission(3, (ret, msg) =>
        {
            if (!ret)
                return;
            var form = new WWWForm();
            form.AddBinaryData("image", screenshot);
            form.AddField("caption", shareMsg);
            form.AddField("link", "https://share.example/autoopen");

            FB.API("me/photos", HttpMethod.POST, result =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    Debug.LogError("PostPhoto: " + result.Error);
                }
            }, form);
        });
    }

    public void FeedPhoto(String url, String id)
    {
        // Posts a feed entry attaching the object with the given id; errors are only logged.
        var form = new WWWForm();
        form.AddField("message", "this is screen shot image. from message");
        form.AddField("object_attachment", id);

        FB.API("me/feed", HttpMethod.POST, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("PostPhoto: " + result.Error);
            }
        }, form);
    }
    #region IPlugin callback

    public void OnLoggedIn(string context, string pluginId, SDKError error)
    {
        var ret = false;
        // A context other than the one stored by Init is logged and treated as failure. Error code
        // 3 is not logged but still counts as failure.
        if (context != this.context)
            Debug.LogWarningFormat("SocialManager: OnLoggedIn context invalid. {0} - {1}", context, this.context);
        else if (error != null && error.err != 0)
        {
            if (error.err != 3)
                Debug.LogErrorFormat("SocialManager: OnLoggedIn error. {0}", error.ToString());
        }
        else
            ret = true;

        // Success does not finish the login yet: the user info refresh runs first, and
        // OnUserInfoRefreshed fires the callback. Failure fires it here with false.
        if (ret)
            SDK.GetInstance().loginService.RefreshUserInfo(CONTEXT_USER_INFO);
        else
        {
            if (onLoggedIn != null)
            {
                onLoggedIn(ret);
                onLoggedIn = null;
            }
        }
    }

    public void OnLoggedOut(string context, string pluginId, SDKError error)
    {
        // Clears every cache so the next GetUserInfo and friend queries fetch again.
        m_UserInfo = null;
        m_GameFriends = null;
        m_InvitableFriends = null;
    }

    public void OnUserInfoRefreshed(string context, string pluginId, SDKError error)
    {
        if (context == CONTEXT_USER_INFO)
        {
            // The pending login callback gets true whether or not the refresh succeeded; on error
            // m_UserInfo keeps its previous value.
            if (error != null && error.err != 0)
                Debug.LogErrorFormat("SocialManager: OnUserInfoRefreshed error. {0}", error.ToString());
            else
                m_UserInfo = SDK.GetInstance().loginService.GetUserInfo();
            if (onLoggedIn != null)
            {
                onLoggedIn(true);
                onLoggedIn = null;
            }
        }
    }

    public void OnPermissionChanged(string context, string pluginId, SDKError error)
    {
        if (context == CONTEXT_REQ_PERMISSION)
        {
            // On success the cached user info is dropped, so the next GetUserInfo reloads it with
            // the new permission list. On error the callback gets false and the SDK error message.
            var ret = true;
            string status = null;
            if (error != null && error.err != 0)
            {
                ret = false;
                status = error.errmsg;
                Debug.LogErrorFormat("SocialManager: OnPermissionChanged error. {0}", error.ToString());
            }

            if (ret)
                m_UserInfo = null;

            if (onPermissionRequested != null)
            {
                onPermissionRequested(ret, status);
                onPermissionRequested = null;
            }
        }
    }

    public void OnGetInvitableFriends(string context, string pluginId, SDKError error, FriendInfoList list)
    {
        if (context == CONTEXT_INVITABLE_FRIENDS)
        {
            if (error != null && error.err != 0)
            {
                Debug.LogErrorFormat("SocialManager: OnGetInvitableFriends error. {0}", error.ToString());
                if (onGetInvitableFriends != null)
                {
                    onGetInvitableFriends(error.err, null);
                    onGetInvitableFriends = null;
                }
            }
            else
            {
                // A null list leaves the cache untouched, so the callback gets whatever was
                // cached, possibly null; a non-null list is copied into a new List.
                if (list != null)
                    m_InvitableFriends = new List <FriendInfo>(list.friends);
                if (onGetInvitableFriends != null)
                {
                    // In this branch error is null or its code is 0, so the reported code is
                    // always 0.
                    onGetInvitableFriends(error == null ? 0 : error.err, m_InvitableFriends);
                    onGetInvitableFriends = null;
                }
            }
        }
    }

    public void OnGetGameFriends(string context, string pluginId, SDKError error, FriendInfoList list)
    {
        if (context == CONTEXT_GAME_FRIENDS)
        {
            if (error != null && error.err != 0)
            {
                Debug.LogErrorFormat("SocialManager: OnGetGameFriends error. {0}", error.ToString());
                if (onGetGameFriends != null)
                {
                    onGetGameFriends(error.err, null);
                    onGetGameFriends = null;
                }
            }
            else
            {
                // Same handling as OnGetInvitableFriends: a non-null list is copied into the cache
                // and code 0 is reported, while an error passes its code with a null list.
                if (list != null)
                    m_GameFriends = new List <FriendInfo>(list.friends);
                if (onGetGameFriends != null)
                {
                    onGetGameFriends(error == null ? 0 : error.err, m_GameFriends);
                    onGetGameFriends = null;
                }
            }
        }
    }

    public void OnMessageSent(string context, string pluginId, SDKError error, string[] successFriendIds)
    {
        if (context == CONTEXT_INVITE_FRIENDS)
        {
            int err = 0;
            if (error != null && error.err != 0)
            {
                err = error.err;
                Debug.LogErrorFormat("SocialManager: OnInviteFriends error. {0}", error.ToString());
            }
            else if (successFriendIds != null && successFriendIds.Length > 0 && m_InvitableFriends != null)
            {
                // Friends the SDK reports as successfully invited are removed from the cached
                // invitable list, so a later GetInvitableFriends no longer offers them.
                m_InvitableFriends.RemoveAll(item =>
                {
                    return Utils.ArrayFindIndex(successFriendIds, (item1) =>
                    {
                        return item1 == item.userId;
                    }) >= 0;
                });
            }
            if (onFriendsInvited != null)
            {
                onFriendsInvited(err, successFriendIds);
                onFriendsInvited = null;
            }
        }
        else if (context == CONTEXT_SEND_MESSAGE)
        {
            // Plain messages touch no cache; the callback gets the error code, or 0, with the ids
            // the SDK reported.
            int err = 0;
            if (error != null && error.err != 0)
            {
                err = error.err;
                Debug.LogErrorFormat("SocialManager: OnSendMessage error. {0}", error.ToString());
            }
            if (onMessageSent != null)
            {
                onMessageSent(err, successFriendIds);
                onMessageSent = null;
            }
        }
    }
    
    public void OnShareFeed(string context, string pluginId, SDKError error)
    {
        if (context == CONTEXT_SEND_FEED)
        {
            int err = 0;
            if (error != null && error.err != 0)
            {
                err = error.err;
                Debug.LogErrorFormat("SocialManager: OnShareFeed error. {0}", error.ToString());
            }
            else
            {
                // Only a successful share starts the cooldown checked by IsShareInCD.
                SetShareTime();
            }
            if (onShareFeed != null)
            {
                // The message is passed whenever an error object exists, even when its code is 0.
                onShareFeed(err, error == null ? null : error.errmsg);
                onShareFeed = null;
            }
        }
    }

    #endregion
}
