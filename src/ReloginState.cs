/// <summary>
/// Repeats the login request while the game is already running. It clears the offline flag and the
/// token, then reuses LoginState's request. On success it refreshes the token, secret and server
/// time, replaces the player id only when the server sends a non-zero one, and raises
/// OfflineStateChangeEvent. On any failure it switches to offline with an error code looked up by
/// protocol name. Both paths clear the state machine's current state.
/// </summary>
public class ReloginState : LoginState
{
    public override void OnEnter()
    {
        Singleton<LoginManager>.Instance.m_IsOffLine = false;
        Singleton<NetworkManager>.Instance.token = string.Empty;

        base.OnEnter();
    }

    public override void OnSuccess(S2CBaseProtocol baseProtocol)
    {
        S2CLogin s2cLogin = baseProtocol as S2CLogin;

        int errno = s2cLogin.errno;
        if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
        {
            Singleton<NetworkManager>.Instance.token = s2cLogin.data.token;
            Singleton<NetworkManager>.Instance.secret = s2cLogin.data.secret;
            Singleton<NetworkManager>.Instance.serverTime = s2cLogin.data.timestamp;
            Singleton<NetworkManager>.Instance.serverTimBias = s2cLogin.data.timestamp - Utils.TotalMilliseconds();
            if (s2cLogin.data.playerId != 0)
            {
                Singleton<NetworkManager>.Instance.playerId = s2cLogin.data.playerId;
            }
            DebugUtil.Log("Relogin success, playerId={0}", s2cLogin.data.playerId);
            EventManager.Instance.Trigger<OfflineStateChangeEvent>().Data().Trigger();
        }
        else
        {
            Singleton<LoginManager>.Instance.ChangeToOffLine(Singleton<HttpManager>.Instance.GetErrorCode(protocolStr, Singleton<HttpErrorCode>.Instance.V.NET_ERR), true);
        }

        Singleton<LoginManager>.Instance.ChangeState(null);
    }

    public override void OnError(long response, string error)
    {
        Singleton<LoginManager>.Instance.ChangeState(null);
        Singleton<LoginManager>.Instance.ChangeToOffLine(Singleton<HttpManager>.Instance.GetErrorCode(protocolStr, Singleton<HttpErrorCode>.Instance.V.NET_ERR), true);
        DebugUtil.Log("S2CLogin Net OnError.responseCode:{0},error:{1}", response, error);
    }
}
