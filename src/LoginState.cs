/*
 * Login step of the connection state machine. It sends a login request carrying either the current
 * social session's id and token, when a social id is stored, or a device id with a checksum from
 * Sha1.HashEx over the device id plus the app secret. A success stores the player id, token,
 * secret, server time, the server clock offset, and the A/B group and version. It then hands over
 * to GetStorageState and starts the heartbeat. Every failure shown, including no network or a
 * missing social session, ends login through LoginManager.LoginEnd with an error code.
 */
using UnityEngine;

public class LoginState : ConnectState
{
    /// <summary>
    /// Protocol name of the request sent. Subclasses set it too, and ReloginState passes it to the
    /// error-code lookup.
    /// </summary>
    protected string protocolStr = string.Empty;

    public override void OnEnter()
    {
        // Drops any previous session token before a new one is requested.
        Singleton<NetworkManager>.Instance.token = string.Empty;

        if(DeviceHelper.GetNetworkStatus() != DeviceHelper.NetworkStatus.NoNetwork)
        {
            C2SLogin c2sLogin = new C2SLogin();
            protocolStr = c2sLogin.Protocol;

            StorageBasic userInfo = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;

            if (!string.IsNullOrEmpty(userInfo.fbId))
            {
                var sessionInfo = Singleton<SocialManager>.Instance.GetUserInfo();
                if (sessionInfo != null && Singleton<SocialManager>.Instance.IsLoggedIn())
                {
                    c2sLogin.facebookId = sessionInfo.userId;
                    c2sLogin.facebookToken = sessionInfo.userToken;
                }
                else
                {
                    Singleton<LoginManager>.Instance.LoginEnd(false, Singleton<HttpErrorCode>.Instance.V.FB_LOGIN_ERR);
                    return;
                }
            }
            else
            {
                // The stored device id wins. The live device id is only the fallback.
                if (userInfo != null && !string.IsNullOrEmpty(userInfo.deviceId))
                    c2sLogin.deviceId = userInfo.deviceId;
                else
                    c2sLogin.deviceId = DeviceHelper.GetOpenUDID();

                c2sLogin.checksum = Sha1.HashEx(c2sLogin.deviceId + Config.GetAppSecret());
            }
            c2sLogin.platform = DeviceHelper.GetPlatformCode(DeviceHelper.GetPlatformString());
            c2sLogin.adid = DeviceHelper.GetAdjustId();

            Singleton<NetworkManager>.Instance.Send(c2sLogin, delegate (S2CBaseProtocol obj, string response)
            {
                Debug.Log("Login: Net OnFinished.");
                OnSuccess(obj);
            },
            delegate (long arg1, string arg2)
            {
                Debug.Log("Login: Net OnError.");
                OnError(arg1, arg2);
            }, null, null, false, 10);
        }
        else
        {
            Singleton<LoginManager>.Instance.LoginEnd(false, Singleton<HttpErrorCode>.Instance.V.NET_ERR);
        }
    }

    public override void OnExit()
    {

    }

    public override void OnSuccess(S2CBaseProtocol baseProtocol)
    {
        S2CLogin s2cLogin = baseProtocol as S2CLogin;
        // m_IsOffLine is set to true as soon as a response arrives, before errno is checked.
        Singleton<LoginManager>.Instance.m_IsOffLine = true;

        int errno = s2cLogin.errno;
        if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
        {
            Debug.LogFormat("Login: id={0}", s2cLogin.data.playerId);

            Singleton<BackgroundDataManager>.Instance.m_HasUnreadMessage = s2cLogin.data.has_unread_messages;
            Singleton<NetworkManager>.Instance.playerId = s2cLogin.data.playerId;
            Singleton<NetworkManager>.Instance.token = s2cLogin.data.token;
            Singleton<NetworkManager>.Instance.secret = s2cLogin.data.secret;
            Singleton<NetworkManager>.Instance.serverTime = s2cLogin.data.timestamp;
            // Offset between the server and local clocks in milliseconds. For example, a server
            // value of 1000500 and a local value of 1000000 give 500.
            Singleton<NetworkManager>.Instance.serverTimBias = s2cLogin.data.timestamp - Utils.TotalMilliseconds();

            //ABTESTInfo
            Storage storageData = SingletonPersistent<StorageManager>.Instance.GetStorage();
            storageData.global._g = s2cLogin.data.g;
            int gv = 0;
            // A non-numeric gv leaves the version at 0, which ABTestManager reads as the test
            // being closed.
            int.TryParse(s2cLogin.data.gv, out gv);
            storageData.global._gv = gv;

            // The next state is set before the config and heartbeat lines below run.
            Singleton<LoginManager>.Instance.ChangeState(new GetStorageState());

            if (s2cLogin.data.config != null)
                Singleton<VipCustomerManager>.Instance.IsOpen = s2cLogin.data.config.vipCustomer == 1;
            Singleton<HttpManager>.Instance.StartHeartBeat();
        }
        else
        {
            if(errno == Singleton<HttpErrorCode>.Instance.V.DATABASE_UNKNOWN)
            {
                // A DATABASE_UNKNOWN reply is also recorded as IsIPFilter before login ends with
                // that error.
                Singleton<LoginManager>.Instance.IsIPFilter = true;
            }
            Singleton<UIManager>.Instance.HideIndicator();
            Singleton<LoginManager>.Instance.LoginEnd(false, errno);
            Debug.LogWarningFormat("Login: error. errno = {0}, msg = {1}", errno, s2cLogin.errmsg);
        }
    }

    public override void OnError(long response, string error)
    {
        // A network failure also logs out of the social session before login ends.
        Singleton<UIManager>.Instance.HideIndicator();
        Singleton<SocialManager>.Instance.Logout();
        Singleton<LoginManager>.Instance.LoginEnd(false, response);
    }
}
