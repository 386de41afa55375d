/*
 * Handles the game's HTTP calls to the server: uploading the saved profile, fetching rewards and
 * sending a periodic heartbeat. Their error codes move the login flow to offline, to relogin or
 * back to the login scene. Update counts the heartbeat timer down once StartHeartBeat has armed
 * it, and every HeartBeat call resets it. UploadStorage runs the pre-profile listeners before
 * sending and the post-profile listeners only after a successful reply; each list fires once and
 * is then dropped, so callers re-register for a later upload. Error codes shown to the player are
 * built by GetErrorCode from the request path and errno.
 */
using System;
using System.Collections.Generic;
using JALDATIX;

public class HttpManager : Singleton<HttpManager>
{
    /// <summary>
    /// Set from the moment an upload is about to be sent until one of its callbacks runs; while it
    /// is true, UploadStorage returns at once without sending.
    /// </summary>
    public bool m_IsUploadStorage = false;
    private bool m_StartHeartBeat = false;
    /// <summary>
    /// Seconds between heartbeats; Update subtracts Time.deltaTime, also in seconds, from the
    /// countdown.
    /// </summary>
    private const int m_HeartBeatInterval = 300; //5分钟一次心跳
	/// <summary>
	/// Countdown to the next heartbeat; HeartBeat sets it back to the full interval on every send,
	/// whether scheduled or called directly.
	/// </summary>
	private float m_HeartBeatTime;
	/// <summary>
	/// Seconds timestamp of the first delta-upload server error in the current run of failures, or
	/// 0 when no run is open; any successful upload resets it to 0.
	/// </summary>
	private long m_LastUploadErrorTime = 0;
    
    /// <summary>
    /// Callbacks run once just before the next upload is sent, then discarded; created lazily on
    /// first registration.
    /// </summary>
    private List<Action> m_PreProfileListener;
    private List<Action> m_PostProfileListener;
    
	public HttpManager ()
	{
	}
    
    /// <summary>
    /// Each call takes the frame's deltaTime off the countdown once the heartbeat is armed; when it
    /// reaches 0 or below, HeartBeat sends and refills it, so at 60 fps a beat goes out about every
    /// 18000 calls.
    /// </summary>
    public void Update()
    {
        if (m_StartHeartBeat)
        {
			m_HeartBeatTime -= UnityEngine.Time.deltaTime;
			if( m_HeartBeatTime <= 0)
			{
				HeartBeat();
			}
        }
    }
    
    /// <summary>
    // pre进度要在正式profile上传之前监听
    /// </summary>
    public void ListenToPreProfileUpdate(Action cb)
    {
        if (m_PreProfileListener == null)
        {
            m_PreProfileListener = new List<Action>();
        }
        m_PreProfileListener.Add(cb);
    }
    
    /// <summary>
    // pre进度要在正式profile上传之后监听
    /// </summary>
    /// <param name="cb"></param>
    public void ListenToPostProfileUpdate(Action cb)
    {
		if(m_PostProfileListener == null)
		{
			m_PostProfileListener = new List<Action>();
		}
        m_PostProfileListener.Add(cb);
    }
    
    /// <summary>
    /// Calls every post-upload listener in registration order, skipping null entries, then clears
    /// and nulls the list so each callback fires for at most one successful upload.
    /// </summary>
    private void PostProfileUpdateEnd()
    {
        if (m_PostProfileListener != null && m_PostProfileListener.Count > 0)
        {
            for (int i = 0; i < m_PostProfileListener.Count; i++) {
                if (m_PostProfileListener[i] != null) {
                    m_PostProfileListener[i]();
                }
            }
            
            m_PostProfileListener.Clear();
            m_PostProfileListener = null;
        }
    }

    /// <summary>
    /// Sends the whole profile when uploadWholeStorage is true, otherwise the lighter delta from
    /// ToJsonLite. The callback gets (ok, 0, null) for a server reply and (false, response code,
    /// error text) for a transport failure. It is not called at all when the method returns early:
    /// upload already in flight, a non-null connect state, or no token.
    /// </summary>
    public void UploadStorage(Action<bool, long, string> uploadFinishCallback = null, bool uploadWholeStorage = false)
	{
		if(m_IsUploadStorage)
		{
			return;
		}

        if (Singleton<LoginManager>.Instance.GetConnectState() != null)
        {
            return;
        }
        
        // The updating-path timestamp is recorded before the token check, so it is stamped even
        // when the upload then stops for lack of a token.
        SingletonPersistent<StorageManager>.Instance.AddUpdatingPath(Utils.TotalMilliseconds());
        
        if (string.IsNullOrEmpty(NetworkManager.Instance.token))
        {
            return;
        }

		// Set before the listeners run and before sending, so a listener that calls UploadStorage
		// again returns at once instead of starting a nested upload.
		m_IsUploadStorage = true;
        if (m_PreProfileListener != null && m_PreProfileListener.Count > 0)
        {
            for (int i = 0; i < m_PreProfileListener.Count; i++) {
                if (m_PreProfileListener[i] != null) {
                    m_PreProfileListener[i]();
                }
            }
            
            m_PreProfileListener.Clear();
            m_PreProfileListener = null;
        }

        if (uploadWholeStorage)
        {
            C2SUploadProfile protocol = new C2SUploadProfile();
            Storage st = SingletonPersistent<StorageManager>.Instance.GetStorage();
            DebugUtil.Log("C2SUploadProfile data {0}.", st.ToJson());
            NetworkManager.Instance.Send(protocol, (obj, response) =>
                {
                    m_IsUploadStorage = false;
                    DebugUtil.Log("UploadProfile OnFinished.");
                    bool isOK = false;
                    if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                    {
                        isOK = true;
                        m_LastUploadErrorTime = 0;
                        // The server's updatedAt becomes the storage's upload time.
                        st.upgrade._uploadTime = (obj as S2CUploadProfile).data.updatedAt;
                        DebugUtil.Log("UploadProfile update time : {0} ", st.upgrade.uploadTime);
                        PostProfileUpdateEnd();

                    }
                    else
                    {
                        isOK = false;
                        // On the full-upload path any non-success errno clears the token and goes
                        // offline at once, with the code built from NET_ERR rather than the
                        // server's errno.
                        NetworkManager.Instance.token = string.Empty; //必须置null，否则正式版错误情况无法退出游戏
                        Singleton<LoginManager>.Instance.ChangeToOffLine(this.GetErrorCode(protocol.Protocol, Singleton<HttpErrorCode>.Instance.V.NET_ERR));
                    }

                    if (uploadFinishCallback != null)
                    {
                        uploadFinishCallback(isOK, 0, null);
                    }
                    
                    return;
                }, (arg1, arg2) =>
                {
                    m_IsUploadStorage = false;
                    
                    DebugUtil.Log("C2SUploadProfile Net OnError.responseCode:{0},error:{1}", arg1, arg2);
                    
                    NetworkManager.Instance.token = string.Empty; //必须置null，否则正式版错误情况无法退出游戏
                    Singleton<LoginManager>.Instance.ChangeToOffLine(this.GetErrorCode(protocol.Protocol, Singleton<HttpErrorCode>.Instance.V.NET_ERR));
                    if (uploadFinishCallback != null)
                    {
                        uploadFinishCallback(false, arg1, arg2);
                    }
                    
                    return;
                },
				SingletonPersistent<StorageManager>.Instance.GetStorageString(st.ToJson()));
        }
        else
        {
            C2SUploadProfileDelta protocol = new C2SUploadProfileDelta();
            Storage st = SingletonPersistent<StorageManager>.Instance.GetStorage();
            DebugUtil.Log("C2SUploadProfileDelta data {0}.", st.ToJsonLite());
            NetworkManager.Instance.Send(protocol, (obj, response) =>
                {
                    m_IsUploadStorage = false;
                    DebugUtil.Log("UploadProfileDelta OnFinished.");
                    bool isOK = false;
                    if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                    {
                        isOK = true;
                        m_LastUploadErrorTime = 0;
                        st.upgrade._uploadTime = (obj as S2CUploadProfileDelta).data.updatedAt;
                        DebugUtil.Log("UploadProfileDelta update time : {0} ", st.upgrade.uploadTime);
                        PostProfileUpdateEnd();
                    }
                    else
                    {
                        isOK = false;
                        // A TOKEN_EXPIRE reply starts a relogin, while other server errors go
                        // through UpgradeStateError, which only goes offline once failures have
                        // lasted over 60 seconds.
                        if (obj.errno == Singleton<HttpErrorCode>.Instance.V.TOKEN_EXPIRE)
                        {
                            TryToReConnect();
                            DebugUtil.Log("UploadProfile error:TOKEN_EXPIRE");
                        }
                        else
                        {
                            this.UpgradeStateError(this.GetErrorCode(protocol.Protocol, obj.errno));
                        }
                    }

                    if (uploadFinishCallback != null)
                    {
                        uploadFinishCallback(isOK, 0, null);
                    }
                    
                    return;
                }, (arg1, arg2) =>
                {
                    // On a transport error the caller's callback runs before the switch to
                    // offline, the reverse order of the full-upload error path.
                    m_IsUploadStorage = false;
                    
                    DebugUtil.Log("C2SUploadProfileDelta Net OnError.responseCode:{0},error:{1}", arg1, arg2);
                    
                    if (uploadFinishCallback != null)
                    {
                        uploadFinishCallback(false, arg1, arg2);
                    }
                    
                    Singleton<LoginManager>.Instance.ChangeToOffLine(this.GetErrorCode(protocol.Protocol, Singleton<HttpErrorCode>.Instance.V.NET_ERR));
                    
                    return;
                }, st.ToJsonLite());
        }

        
        // Runs after Send returns rather than inside the callbacks, so dirty marks are cached and
        // reset on both paths whatever the reply turns out to be.
        SingletonPersistent<StorageManager>.Instance.GetStorage().CacheAndResetDirty();
	}
    
    /// <summary>
    /// The first error opens a window by storing the current second; a later error more than 60
    /// seconds after that start goes offline and closes the window. Example: errors at 1000 and
    /// 1030 only record; one at 1061 (61 &gt; 60) calls ChangeToOffLine and resets to 0.
    /// </summary>
    private void UpgradeStateError(string errorCode)
    {
		if(m_LastUploadErrorTime == 0)
		{
			m_LastUploadErrorTime = Utils.TotalSeconds();
		}
		else
		{
			long curTime = Utils.TotalSeconds();
			if(curTime - m_LastUploadErrorTime > 60) //超过60秒切换到离线
			{
				m_LastUploadErrorTime = 0;
				//重置连接状态
                
                Singleton<LoginManager>.Instance.ChangeToOffLine(errorCode);
			}
		}
    }
    
	/// <summary>
	/// Only a successful reply with a non-empty list replaces BackgroundDataManager's RewardsList
	/// and fires CheckRewardEvent; null, empty or failed replies leave the old list as it was, and
	/// network errors are only logged.
	/// </summary>
	public void GetRewards()
	{
		C2SGetRewards protocol = new C2SGetRewards();
        DebugUtil.Log("C2SGetRewards send.");
        NetworkManager.Instance.Send(protocol, (obj, response) =>
            {
                if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    var s2cRewards = (obj as S2CGetRewards);
                    if (s2cRewards != null && s2cRewards.data!=null)
                    {
						if (s2cRewards.data.Count > 0)
						{
							Singleton<BackgroundDataManager>.Instance.RewardsList = s2cRewards.data;
                            EventManager.Instance.Trigger<CheckRewardEvent>().Data().Trigger();
						}
                    }
                }
                return;
            }, (arg1, arg2) =>
            {
                DebugUtil.Log("C2SGetRewards Net OnError.responseCode:{0},error:{1}", arg1, arg2);
                return;
            });
	}

    /// <summary>
    /// The countdown is reset before sending, so a direct call also pushes the next scheduled beat
    /// a full interval away. Each non-success errno is turned into a NotifyAndRefresh prompt
    /// carrying the heartbeat's error code.
    /// </summary>
    public void HeartBeat()
	{
        //init timer to 5min
        //每次发送心跳，重置计时器
		m_HeartBeatTime = HttpManager.m_HeartBeatInterval;
        
        C2SHeatbeat protocol = new C2SHeatbeat();
        DebugUtil.Log("C2SHeatbeat send.");
        NetworkManager.Instance.Send(protocol, (obj, response) =>
            {
                if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    S2CHeatbeat s2cHeartBeat = (obj as S2CHeatbeat);

                    NetworkManager.Instance.serverTime = s2cHeartBeat.data.timestamp;
                    // The bias is server minus local milliseconds, e.g. a server time of 1000500
                    // against a local 1000000 gives +500.
                    NetworkManager.Instance.serverTimBias = s2cHeartBeat.data.timestamp - Utils.TotalMilliseconds();
                    
                }
                else if (obj.errno == Singleton<HttpErrorCode>.Instance.V.FAILURE)
                {
                    DebugUtil.Log("C2SHeatbeat fail,{0}", obj.errmsg);
                    NotifyAndRefresh(this.GetErrorCode(protocol.Protocol, obj.errno));
                }
                else if (obj.errno == Singleton<HttpErrorCode>.Instance.V.FB_AUTH_EXPIRE)
                {
                    DebugUtil.Log("C2SHeatbeat fail, fb auth expire {0}", obj.errmsg);
                    NotifyAndRefresh(this.GetErrorCode(protocol.Protocol, obj.errno));
                }
                else if (obj.errno == Singleton<HttpErrorCode>.Instance.V.TOKEN_EXPIRE)
                {
                    DebugUtil.Log("C2SHeatbeat fail, token auth expire {0}", obj.errmsg);
                    // TOKEN_EXPIRE marks the player offline and clears the token before prompting;
                    // NotifyAndRefresh returns false on iOS and Android, where a relogin is tried
                    // instead.
                    Singleton<LoginManager>.Instance.m_IsOffLine = true;
                    NetworkManager.Instance.token = string.Empty;
                    if (!NotifyAndRefresh(this.GetErrorCode(protocol.Protocol, obj.errno)))
                    {
                        TryToReConnect();
                        DebugUtil.Log("HeartBeat error:TOKEN_EXPIRE");
                    }
                }
                else
                {
                    DebugUtil.Log("C2SHeatbeat fail,defalut {0}", obj.errmsg);
                    NotifyAndRefresh(this.GetErrorCode(protocol.Protocol, obj.errno));
                }
                
                return;
            }, (arg1, arg2) =>
            {
                // A transport error whose text equals "Request timeout" is reported as
                // NET_TIMEOUT, anything else as NET_ERR.
                if (arg2 == "Request timeout")
                {
                    NotifyAndRefresh(this.GetErrorCode(protocol.Protocol, Singleton<HttpErrorCode>.Instance.V.NET_TIMEOUT));
                }
                else
                {
                    NotifyAndRefresh(this.GetErrorCode(protocol.Protocol, Singleton<HttpErrorCode>.Instance.V.NET_ERR));
                }
                DebugUtil.Log("C2SHeatbeat Net OnError.responseCode:{0},error:{1}", arg1, arg2);

                return;
            });
	}

    /// <summary>
    /// Arms the countdown used by Update and sends the first beat immediately, which also sets the
    /// first 300-second wait.
    /// </summary>
    public void StartHeartBeat()
	{
        m_StartHeartBeat = true;
        HeartBeat();
	}
    
    /// <summary>
    /// Acts only on native builds: clears the token and enters ReloginState unless LoginManager is
    /// already in it, so repeated expiry errors do not restart a relogin that is under way.
    /// </summary>
    private void TryToReConnect()
    {
        if (DeviceHelper.IsNative())
        {
            NetworkManager.Instance.token = string.Empty;
            if (Singleton<LoginManager>.Instance.GetConnectState() == null || !(Singleton<LoginManager>.Instance.GetConnectState() is ReloginState))
            {
                DebugUtil.Log("HttpManager.TryToReconnect start");
                Singleton<LoginManager>.Instance.ChangeState(new ReloginState());
            }
        }
    }
    
    /// <summary>
    /// Passes ChangeNextScene a callback that shows the busy indicator and starts a fresh
    /// LoginState along with the Login scene.
    /// </summary>
    private void ForceReConnect()
    {
        SingletonPersistent<SceneMan>.Instance.ChangeNextScene(
            SceneMan.Scene.Login, null, null, LoginLoader.PreLoad,
            delegate
            {
                Singleton<UIManager>.Instance.ShowIndicator();

                Singleton<LoginManager>.Instance.ChangeState(new LoginState());
            }, true);
    }
    
    /// <summary>
    /// Acts only on SESSION_ERROR: clears the token, records the error, goes offline (with an extra
    /// false argument off iOS and Android), then shows the device-conflict box whose OK marks the
    /// level exited and returns to the Login scene.
    /// </summary>
    public void CheckSessionError(S2CBaseProtocol msg)
    {
        if (msg.errno == Singleton<HttpErrorCode>.Instance.V.SESSION_ERROR)
        {
            DebugUtil.Log("CheckSessionError : SESSION_ERROR");
			NetworkManager.Instance.token = string.Empty;
			Singleton<LogMan>.Instance.ErrorRecord (msg.Protocol, "HeartBeatRetError", msg.errno, msg.errmsg);
            
            if (DeviceHelper.IsIOSOrAndroid())
            {
                Singleton<LoginManager>.Instance.ChangeToOffLine(this.GetErrorCode(msg.Protocol, msg.errno));
            }
            else
            {
                //facebook need online
                Singleton<LoginManager>.Instance.ChangeToOffLine(this.GetErrorCode(msg.Protocol, msg.errno), false);
            }
            
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_device_confilct, EnumTextKey.common_ok, (obj) =>{
                if (LevelManager.Instance != null)
                {
                    LevelManager.Instance.MarkExited();
                }
				
                //切换到登录界面
                SingletonPersistent<SceneMan>.Instance.ChangeNextScene(
                    SceneMan.Scene.Login, null, null, LoginLoader.PreLoad,
                    delegate
                    {
                        Singleton<UIManager>.Instance.ShowIndicator();

                        Singleton<LoginManager>.Instance.ChangeState(new LoginState());
                    }, true);
            }, true, true);
        }
    }
    
    /// <summary>
    /// On iOS and Android it does nothing and returns false, so callers can fall back to
    /// TryToReConnect. Elsewhere it returns true and, unless a prompt is already open, shows one
    /// offline message containing the error code with a button that runs ForceReConnect.
    /// </summary>
    public bool NotifyAndRefresh(string errorCode)
    {
		if (DeviceHelper.IsIOSOrAndroid()) {
			return false;
		}
        if (!m_AskLoggingIn)
        {
            m_AskLoggingIn = true;
            
            string msg = string.Format(JALDATIX.Slots3.L(EnumTextKey.key_error_tips_offline), errorCode);//正版离线
            Singleton<UIManager>.Instance.ShowMsgBox(msg, JALDATIX.Slots3.L(EnumTextKey.ui_facebook_login), (obj) =>
            {
                m_AskLoggingIn = false;
                
                ForceReConnect();
            }, true);
            
            if (LevelManager.Instance != null)
            {
                LevelManager.Instance.MarkExited();
            }
        }
        
        return true;
    }

    /// <summary>
    /// Prefixes errno with a two-digit code for the request path, "00" for paths not listed.
    /// Example: "/session/heartBeat" with errno 3 gives "063"; an unlisted path with errno -1 gives
    /// "00-1".
    /// </summary>
    public string GetErrorCode(string urlConst, int errno)
    {
        string code = "00";//Server
        switch (urlConst)
        {
            case "/session/login":
                code = "01";
                break;
            case "/profile/get":
                code = "02";
                break;
            case "/profile/create":
                code = "03";
                break;
            case "/profile/update":
                code = "04";
                break;
            case "/profile/bind":
                code = "05";
                break;
            case "/session/heartBeat":
                code = "06";
                break;
        }
        code += errno;
        return code;
    }
    
    /// <summary>
    /// True while NotifyAndRefresh's offline prompt is open, so repeated errors do not stack boxes;
    /// it is cleared only when that prompt's button is pressed.
    /// </summary>
    protected bool m_AskLoggingIn = false;
}
