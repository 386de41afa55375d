/*
 * Three connection states for the social account. SocialBindLoginState logs into the social
 * service. With a stored id it checks that the session matches and runs LoginState; with no stored
 * id it goes on to SocialBindState, which asks the server to bind the session token to the current
 * player. SocialLoginState logs into the social service when an id is stored or m_ForceLogin is
 * set, then continues to LoginState. When the stored id and the logged-in account differ, the
 * player is asked whether to reset local storage.
 */
using UnityEngine;

public class SocialBindLoginState : ConnectState
{
    public override void OnEnter()
    {
        Storage storageData = SingletonPersistent<StorageManager>.Instance.GetStorage();

        // With a stored social id, the social login must return that same id.
        if (!string.IsNullOrEmpty(storageData.basic.fbId))
        {
            Debug.Log("Social Bind: Step2");

            Singleton<SocialManager>.Instance.Login((success) =>
            {
                if (success)
                {
                    Drarevex.PluginStructs.UserInfo sessionInfo = Singleton<SocialManager>.Instance.GetUserInfo();
                    // A session for a different account than the stored one counts as a conflict
                    // and is logged out.
                    if (sessionInfo.userId == storageData.basic.fbId)
                    {
                        Debug.Log("Social Bind: Step3");

                        // A full login runs only while offline. When already online, nothing is
                        // sent and the state machine is cleared.
                        if (Singleton<LoginManager>.Instance.IsOffline(false))
                            Singleton<LoginManager>.Instance.ChangeState(new LoginState());
                        else
                            OnBindAbort();
                    }
                    else
                    {
                        Debug.Log("Social Bind: Step2.1, binding failed, conflict.");
                        Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.key_fb_bind_conflict, EnumTextKey.common_ok, null, true, true);
                        Singleton<SocialManager>.Instance.Logout();
                        OnBindAbort();
                    }
                }
                else
                {
                    Debug.Log("Social Bind: Step2.2, binding failed, login failed.");
                    Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.key_fb_bind_failed, EnumTextKey.common_ok, null, true, true);
                    OnBindAbort();
                }
            });
        }
        else
        {
            // With no stored id, a successful social login moves on to the server bind request.
            Singleton<SocialManager>.Instance.Login((success) =>
            {
                if (success)
                {
                    Debug.Log("Social Bind: Step4.1");
                    Singleton<LoginManager>.Instance.ChangeState(new SocialBindState());
                }
                else
                {
                    Debug.Log("Social Bind: Step4.2, binding failed, login failed");
                    Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.key_fb_bind_failed, EnumTextKey.common_ok, null, true, true);
                    OnBindAbort();
                }
            });
        }
    }

    /// <summary>
    /// Hides the indicator and clears the current state, without logging out of the social service.
    /// </summary>
    private void OnBindAbort()
    {
        Singleton<UIManager>.Instance.HideIndicator();
        Singleton<LoginManager>.Instance.ChangeState(null);
    }
}

/// <summary>
/// Reuses LoginState's protocolStr field and empty OnExit. The request and its responses are
/// handled here.
/// </summary>
public class SocialBindState : LoginState
{
    public override void OnEnter()
    {
        C2SBind c2sBind = new C2SBind();
        protocolStr = c2sBind.Protocol;

        Drarevex.PluginStructs.UserInfo sessionInfo = Singleton<SocialManager>.Instance.GetUserInfo();
        WWWForm www = new WWWForm();
        // The social token travels as a form field, not inside the protocol object.
        www.AddField("facebookToken", sessionInfo.userToken);

        Singleton<NetworkManager>.Instance.Send(c2sBind, delegate (S2CBaseProtocol obj, string response)
        {
            Debug.Log("Login: Net OnFinished.");
            OnSuccess(obj);
        },
        delegate (long arg1, string arg2)
        {
            Debug.Log("Login: Net OnError.");
            OnError(arg1, arg2);
        }, null, www, true, 10);
    }

    public override void OnSuccess(S2CBaseProtocol baseProtocol)
    {
        int errno = baseProtocol.errno;
        // Three outcomes. A successful bind saves the social data and starts a fresh LoginState.
        // PROFILE_EXISTS lets the player choose. Anything else aborts with a message.
        if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
        {
            //绑定成功
            Debug.Log("Social Bind: success, begin login.");
            Singleton<SocialManager>.Instance.SaveSocialData();
            OnBindLogin();
        }
        else if (errno == Singleton<HttpErrorCode>.Instance.V.PROFILE_EXISTS)
        {
            //绑定失败
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.key_fb_bind_choose, EnumTextKey.common_ok, EnumTextKey.common_cancel,
                delegate (object arg)
                {
                    // Choice 0 wipes local storage, saves the social data silently and logs in
                    // with it. Any other choice aborts.
                    int choosed = (int)arg;
                    if (choosed == 0)
                    {
                        //重置数据
                        SingletonPersistent<StorageManager>.Instance.ResetStorage();
                        //使用Facebook平台ID
                        Singleton<SocialManager>.Instance.SaveSocialDataSilent();
                        //绑定登录
                        OnBindLogin();
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.key_fb_bind_abort, EnumTextKey.common_ok, null, true, true);
                        OnBindAbort();
                    }
                }, true, true);
        }
        else
        {
            Debug.LogWarningFormat("Social Bind: bind failed. errno = {0}, msg = {1}", errno, baseProtocol.errmsg);
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.key_fb_bind_failed, EnumTextKey.common_ok, null, true, true);
            OnBindAbort();
        }
    }

    public override void OnError(long response, string error)
    {
        Debug.LogWarningFormat("Social Bind: bind network error. response = {0}, error = {1}", response, error);
        Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.key_fb_bind_failed, EnumTextKey.common_ok, null, true, true);
        OnBindAbort();
    }

    private void OnBindAbort()
    {
        // Unlike the abort in SocialBindLoginState, this one also logs out of the social service.
        Singleton<SocialManager>.Instance.Logout();
        Singleton<UIManager>.Instance.HideIndicator();
        Singleton<LoginManager>.Instance.ChangeState(null);
    }

    private void OnBindLogin()
    {
        // LoginState clears the token again on entry.
        Singleton<NetworkManager>.Instance.token = string.Empty;
        Singleton<LoginManager>.Instance.ChangeState(new LoginState());
    }
}

public class SocialLoginState : ConnectState
{
    /// <summary>
    /// When true, a failed social login shows a message whose callback retries, instead of ending
    /// login.
    /// </summary>
    private bool m_ForceLogin;

    public override void OnEnter()
    {
        Storage storageData = SingletonPersistent<StorageManager>.Instance.GetStorage();
        StorageBasic userInfo = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;

        // The stored device id is brought in line with the live one before any request is made.
        if (userInfo.deviceId != DeviceHelper.GetOpenUDID())
        {
            userInfo._deviceId = DeviceHelper.GetOpenUDID();
        }

        // Social login is tried only with a stored social id or when forced. Otherwise LoginState
        // runs at once and uses the device id.
        bool needLogin = !string.IsNullOrEmpty(storageData.basic.fbId);
        if (m_ForceLogin || needLogin)
        {
            if (DeviceHelper.GetNetworkStatus() == DeviceHelper.NetworkStatus.NoNetwork)
            {
                Debug.Log("SocialLoginState: Step2, NO network.");
                LoginFailure();
            }
            else
            {
                Debug.Log("SocialLoginState: Step2");
                LoginSocial();
            }
        }
        else
        {
            Debug.Log("SocialLoginState: Step3");
            OnLoginContinue();
        }
    }

    public override void OnExit()
    {

    }

    private void LoginSocial()
    {
        Singleton<SocialManager>.Instance.Login((success) =>
        {
            if (success)
            {
                Drarevex.PluginStructs.UserInfo sessionInfo = Singleton<SocialManager>.Instance.GetUserInfo();

                StorageBasic userInfo = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
                // An empty or matching stored id is accepted. A different account asks whether to
                // reset local storage: choice 0 resets it and continues with the new account, and
                // any other choice logs out and fails.
                if (string.IsNullOrEmpty(userInfo.fbId) || sessionInfo.userId == userInfo.fbId)
                {
                    Debug.Log("SocialLoginState: Step2.1");
                    LoginSuccess();
                }
                else
                {
                    //conflict
                    Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.key_fb_login_conflict, EnumTextKey.common_ok, EnumTextKey.common_cancel,
                        delegate (object arg)
                        {
                            int choosen = (int)arg;
                            if (choosen == 0)
                            {
                                //reset user profile 
                                SingletonPersistent<StorageManager>.Instance.ResetStorage();
                                LoginSuccess();
                            }
                            else
                            {
                                Singleton<SocialManager>.Instance.Logout();
                                LoginFailure();
                            }
                        }, true, true);
                }
            }
            else
            {
                Debug.Log("SocialLoginState: Step4");
                LoginFailure();
            }
        });
    }

    private void LoginSuccess()
    {
        // Saves the session's social data without a message, then moves to LoginState.
        Singleton<SocialManager>.Instance.SaveSocialDataSilent();
        OnLoginContinue();
    }

    private void LoginFailure()
    {
        // A forced login keeps offering retries, so it can leave this state only through
        // LoginSuccess.
        if (m_ForceLogin)
        {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.key_fb_login_failed, EnumTextKey.common_ok, delegate (object arg)
            {
                LoginSocial();
            }, true, true);
        }
        else
        {
            OnLoginAbort();
        }
    }

    private void OnLoginContinue()
    {
        Singleton<LoginManager>.Instance.ChangeState(new LoginState());
    }

    private void OnLoginAbort()
    {
        // An unforced failure ends the whole login, not just this state.
        Singleton<LoginManager>.Instance.LoginEnd(false, Singleton<HttpErrorCode>.Instance.V.FB_LOGIN_ERR);
    }
}
