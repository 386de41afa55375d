/*
 * Drives startup, the per-frame update loop and app lifecycle events from a persistent game
 * object. Start sets up crash logging, the social manager and scheme parameters. InitGame then
 * runs bundle init and the common table load. OnGameStarted marks the game inited and hands off to
 * the updating scene, even when bundle init failed. OnLoginEnd runs after login to merge currency,
 * init energy and tasks, and prompt for app updates. Each frame, Update ticks the network, energy,
 * log and task managers and handles the back key. Pausing saves storage and schedules a
 * full-energy notification, and resuming clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using Drarevex;
using PluginStructs = Drarevex.PluginStructs;
using Fenvitec;


public class GameManager : SingletonPersistent<GameManager>
{
    #region const field
    public enum Scene
    {
        AppLoader = 0
    }

    /// <summary>
    /// Toggles both the half-second FPS count in Update and its on-screen label in OnGUI.
    /// </summary>
    public bool isShowFps = false;

    #endregion

    #region field

    public bool IsInited { get; set; }

    public int CityEnterCnt { get; set; }

    public SpriteAtlas CommonAtlas { get; set; }

    /// <summary>
    /// Guards the back-key handler so a second Escape press is ignored while a quit dialog is open.
    /// It is reset when the dialog answers, or right after the escape event fires.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public bool TryToQuit = false;

    string sceneName = string.Empty;

    // fps
    private int fpsCount = 0;
    private int fps = 0;
    private float fpsTime = 0;
    private float averageFpsTime = 0;
    private int averageFpsCount = 0;
    /// <summary>
    /// Places an 80×20 label at the bottom-left of the screen; Screen.height is read only once,
    /// when the field is initialized.
    /// </summary>
    private Rect fpsRect = new Rect(0, Screen.height - 20, 80, 20);
    private string fpsContent = "FPS: {0}";
    private string szFps = "FPS: 0";
    /// <summary>
    /// fpsPeriod drives the on-screen counter and averageFpsPeroid is the window for the low-FPS
    /// check. averageFps starts at 30, so the first window alone cannot raise LowFpsEvent.
    /// </summary>
    private float fpsPeriod = 0.5f;
    private float averageFpsPeroid = 5f;
    private int averageFps = 30;

    #endregion

    #region prop
    /// <summary>
    /// True only after OnStartGame has succeeded with AppLoader, because sceneName is set only
    /// there.
    /// </summary>
    public bool IsAppLoader
    {
        get { return sceneName == GameManager.Scene.AppLoader.ToString(); }
    }

    /// <summary>
    /// Lower bound, in seconds, for the notification delay in ScheduleLocalNotification.
    /// </summary>
    private int MIN_LN_SECONDS = 300;
    #endregion

    #region OverrideMonoFunc
    protected override void Awake()
    {
        base.Awake();
        Debug.LogFormat("Input.multiTouchEnabled = {0}", Input.multiTouchEnabled);
        // Logs the platform default before turning multi-touch off.
        Input.multiTouchEnabled = false;
    }

    void Start()
    {
        Application.targetFrameRate = 30;

        fpsTime = Time.realtimeSinceStartup;
        averageFpsTime = Time.realtimeSinceStartup;
        IsInited = false;

        gameObject.name = "GameManager";

        // RentaRia
        DrarevexSetting setting = DrarevexSetting.LoadPackageSetting(true);
        Singleton<RentaRia>.Instance.Initialize(setting);

        // crash统计
        Singleton<CrashManager>.Instance.exceptionLogging = true;
        Singleton<CrashManager>.Instance.Subscribe();

        Singleton<SocialManager>.Instance.Init("slots3-facebook");
        Singleton<SchemeParams>.Instance.Parse(DeviceHelper.GetSchemeParams());
    }

    // 请求公共表，开始初始化功能组件 1Project
    public void InitGame()
    {
        List<string> preLoadAssetGroups = new List<string>();

        // Tables are loaded only when bundle init succeeds. On error the game still starts, and
        // LanguageManager, Globals and HttpErrorCode are not initialised here.
        Fenvitec.BundleUpdate.Instance.BeginInit(string.Empty, (Exception err) =>
        {
            if (err != null)
            {
                Debug.LogError(err.ToString());
                OnGameStarted();

            }
            else
            {
                // 优先加载的公共表
                ResourceManager.LoadCommonTableData(() =>
                {
                    // 主要用到的时候再初始化，在这里初始化会导致表还未读取
                    Singleton<LanguageManager>.Instance.Init();
                    Singleton<Globals>.Instance.Init();
                    Singleton<HttpErrorCode>.Instance.Init();

                    OnGameStarted();
                });
            }
        }, preLoadAssetGroups);
    }

    /// <summary>
    /// 游戏开始，打进包时网络问题导致无法请求站点信息，此时可以用来保证游戏正常运行
    /// </summary>
    public void OnGameStarted()
    {
        SingletonPersistent<SoundManager>.Instance.Init();

        // Set before the scene hand-off, which activates the back-key handler in Update.
        IsInited = true;

        // With any network the updating scene gets OnInited; with none it goes straight to
        // UpdateEnd.
        if (DeviceHelper.GetNetworkStatus() != DeviceHelper.NetworkStatus.NoNetwork)
        {
            Debug.Log("OnGameStarted online");
            SingletonOnce<UpdatingScene>.Instance.OnInited();
        }
        else
        {
            Debug.Log("OnGameStarted no network");
            SingletonOnce<UpdatingScene>.Instance.UpdateEnd();
        }

        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.AppLaunch, false);
    }

    private void OnApplicationPause(bool pause)
    {
        EventManager.Instance.Trigger<GamePauseEvent>().Data(pause).Trigger();

        Singleton<NotificationManager>.Instance.OnApplicationPause(pause);

        if (pause)
        {
            // Going to the background saves local storage and schedules the energy notification.
            // Coming back clears scheduled notifications.
            LocalStorage.Save();
            ScheduleLocalNotification();

        }
        else
        {
            Debug.Log("from background_back to show interstitial ads");
            SingletonPersistent<AdsMan>.Instance.ShowInterstitalAds(GameInterstitialAdsPlace.Background_back);
            // A heartbeat is sent only when NetworkManager holds a token.
            if (!string.IsNullOrEmpty(Singleton<NetworkManager>.Instance.token))
                Singleton<HttpManager>.Instance.HeartBeat();
            Singleton<SchemeParams>.Instance.Append(DeviceHelper.GetSchemeParams());
            UnscheduleLocalNotification();

        }
    }

    private void OnApplicationQuit()
    {
        Singleton<CrashManager>.Instance.Unsubscribe();
    }

    void Update()
    {
        //  测试帧率
        if (isShowFps)
        {
            CountFps();
        }

        // The average FPS is tracked every frame even when the counter is hidden, so low-FPS
        // events fire regardless of isShowFps.
        CountAverageFps();

        // EnergyManager.Update does nothing until OnLoginEnd calls its Init.
        Singleton<WWWCache>.Instance.Update();
        Singleton<NetworkManager>.Instance.Update();
        Singleton<HttpManager>.Instance.Update();
        Singleton<EnergyManager>.Instance.Update();
        Singleton<LogMan>.Instance.Update();
        Singleton<TaskManager>.Instance.Update(Time.deltaTime);

        // 监听返回键
        if (IsInited && Input.GetKeyDown(KeyCode.Escape))
        {
            if (TryToQuit)
                return;

            TryToQuit = true;
            // Only while IsInIsland does Escape ask to quit, and option index 0 quits. Elsewhere
            // an AndroidEscapeEvent is raised and the guard is released at once.
            if (Singleton<BackgroundDataManager>.Instance.IsInIsland)
            {
                Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_quitApp, EnumTextKey.common_ok, EnumTextKey.common_cancel, (arg) =>
                {
                    TryToQuit = false;
                    int msgBoxIndex = (int)arg;
                    if (msgBoxIndex == 0)
                    {
                        Application.Quit();
                    }
                }, true, true);
            }
            else
            {
                EventManager.Instance.Trigger<AndroidEscapeEvent>().Trigger();
                TryToQuit = false;
            }
        }
    }
    #endregion

    #region mono callback func
    public void OnTrimMemory(string message)
    {
        int level = 0;
        // A non-numeric message leaves level at 0, so nothing is freed. Levels of 0x28 and above
        // trigger the unload and collection.
        int.TryParse(message, out level);
        if (level >= 0x28)  // TRIM_MEMORY_RUNNING_CRITICAL
        {
            _GC();
        }
    }

    public void OnLowMemory()
    {
        _GC();
    }

    #endregion


    #region func
    /// <summary>
    /// Unloads unreferenced assets, then forces a managed garbage collection; both can stall a
    /// frame.
    /// </summary>
    public void _GC()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();

    }

    // 启动游戏
    public void OnStartGame(Scene sceneName)
    {
        OnStartGame(sceneName.ToString());
    }

    public void OnStartGame(string gameName)
    {
        bool succeed = false;

        // Only "AppLoader" is recognised. Any other name logs an error and loads nothing, though
        // the bundle hit list is cleared in both cases.
        switch (gameName)
        {
            case "AppLoader":
                {
                    Singleton<LocalStateTracker>.Instance.GameLocalMode = LocalStateTracker.LocalMode.AppLoader;
                    succeed = true;
                    break;
                }
            default:
                {
                    Debug.LogError("Unknown game scene trying to start: " + gameName);
                    succeed = false;
                    break;
                }
        }

        // 清空bundle命中列表
        SingletonPersistent<BundleManager>.Instance.ClearHits();

        if (succeed)
        {
            // sceneName is recorded before the loading screen starts, so IsAppLoader already
            // reflects the new scene.
            sceneName = gameName;
            // 加载游戏场景
            LoadingScreenManager.DisplayLoadingScreen(true, true, gameName, null, null, null, null, true, gameName == "CityView");
        }
    }

    // 德扑服务器登陆成功，刷新数据
    public void OnLoginEnd()
    {
        // The currency merge and upload period come first, ahead of the new-player upload below.
        SingletonPersistent<StorageManager>.Instance.GetStorage().currency.MergeCurrency();
        SingletonPersistent<StorageManager>.Instance.SetUploadPeriod(Singleton<Globals>.Instance.V.uploadPeriod);

        // 刷新device数据
        SingletonPersistent<StorageManager>.Instance.RefreshDeviceData();

        // A first storage upload is forced only for a new player who is not offline.
        if (Singleton<LoginManager>.Instance.m_IsNewPlayer && !Singleton<LoginManager>.Instance.m_IsOffLine)
        {
            Singleton<HttpManager>.Instance.UploadStorage(null, true);
        }

        // 体力初始化
        Singleton<EnergyManager>.Instance.Init();
        // 任务系统初始化
        Singleton<TaskManager>.Instance.Init();

        // 强制更新app版本
        if (Config.GetAppVersion() < Singleton<Globals>.Instance.V.appVersion)
        {
            // Below the required appVersion, the only button opens the store. Between appVersion
            // and targetVersion, the user may pick No; index 0 is OK.
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.ForceUpdate, false);
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_app_update, EnumTextKey.common_ok, (arg)=>
            {
                OpenStore();
            }, false, true);
        }
        else if (Config.GetAppVersion() < Singleton<Globals>.Instance.V.targetVersion)   // 手动更新app版本
        {
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.ChooseUpdate, false);
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.ui_app_update, EnumTextKey.common_ok, EnumTextKey.common_no, (arg) =>
            {
                int msgBoxIndex = (int)arg;

                if (msgBoxIndex == 0)
                {
                    OpenStore();
                }
            }, true, true);
        }
    }

    public void OpenStore()
    {
        Application.OpenURL(Singleton<Globals>.Instance.V.androidUrl);
    }

    public void OpenFanpage()
    {
        Application.OpenURL(Singleton<Globals>.Instance.V.fanPageUrl);
    }

    void OnGUI()
    {
        if (isShowFps)
        {
            GUI.TextField(fpsRect, szFps);
        }
    }

    /// <summary>
    /// Counts frames and, once more than fpsPeriod has passed, divides them by the elapsed real
    /// time: 16 frames in 0.52 s gives round(30.8) = 31.
    /// </summary>
    void CountFps()
    {
        fpsCount++;
        if (Time.realtimeSinceStartup > fpsTime + fpsPeriod)
        {
            fps = Mathf.RoundToInt(fpsCount / (Time.realtimeSinceStartup - fpsTime));
            fpsCount = 0;
            fpsTime = Time.realtimeSinceStartup;
            szFps = string.Format(fpsContent, fps);
        }
    }

    void CountAverageFps()
    {
        averageFpsCount++;
        if (Time.realtimeSinceStartup > averageFpsTime + averageFpsPeroid)
        {
            int curFps = Mathf.RoundToInt(averageFpsCount / (Time.realtimeSinceStartup - averageFpsTime));
            averageFpsTime = Time.realtimeSinceStartup;
            // LowFpsEvent needs two consecutive windows under 18 FPS, because averageFps still
            // holds the previous window's rate here. Windows at 17 then 16 raise it; 25 then 16 do
            // not.
            if (averageFps < 18 && curFps < 18)
            {
                EventManager.Instance.Trigger<LowFpsEvent>().Data(curFps).TriggerInMainThread();
            }
            averageFps = curFps;
            averageFpsCount = 0;
        }
    }

    public void GetScreenShot(Action<byte[]> callback)
    {
        StartCoroutine(_GetScreenShot(callback));
    }

    /// <summary>
    /// The texture is created before waiting, and pixels are read only after WaitForEndOfFrame so
    /// the frame is fully rendered. The texture is destroyed after PNG encoding, and the callback
    /// receives the bytes.
    /// </summary>
    IEnumerator _GetScreenShot(Action<byte[]> callback)
    {
        Texture2D snap = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        yield return new WaitForEndOfFrame();
        snap.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0); // Rect（rectLeft, rectUp, rectWidth, rectHeight）
        snap.Apply();
        byte[] screenshot = snap.EncodeToPNG();
        Destroy(snap);
        if (callback != null)
        {
            callback(screenshot);
        }
        yield break;
    }

    #endregion

    #region notification

    public void UnscheduleLocalNotification()
    {
        SDK sdk = SDK.GetInstance();
        // Does nothing if the SDK instance or its osService is unavailable.
        if (sdk != null && sdk.osService != null)
        {
            sdk.osService.ClearLocalNotifications();
        }
    }

    public void ScheduleLocalNotification()
    {
        SDK sdk = SDK.GetInstance();
        StorageManager strageMan = SingletonPersistent<StorageManager>.Instance;
        Storage strage = strageMan.GetStorage();
        if (sdk != null && sdk.osService != null && strage != null)
        {
            // The single notification is timed for full energy, but never sooner than
            // MIN_LN_SECONDS. At 120 s until full, it is scheduled at 300 s; when already full
            // (0), also at 300.
            long timeFromNowInSeconds = Singleton<EnergyManager>.Instance.GetRecoverFullEnergyTime();

            if (timeFromNowInSeconds < MIN_LN_SECONDS)
            {
                timeFromNowInSeconds = MIN_LN_SECONDS;
            }

            PluginStructs.PARAMNotificationList paramNoticeList = new PluginStructs.PARAMNotificationList();
            PluginStructs.PARAMNotification paramNotice = new PluginStructs.PARAMNotification();
            paramNotice.action = JALDATIX.Slots3.L(EnumTextKey.key_notice_action);
            paramNotice.text = JALDATIX.Slots3.L(EnumTextKey.key_notice_energy);
            paramNotice.timeFromNowInSeconds = (int)timeFromNowInSeconds;
            paramNotice.badgeCount = 1;
            Debug.LogFormat("LN: ScheduleLocalNotification: full energy times = {0}", timeFromNowInSeconds);
            paramNoticeList.notifications = new PluginStructs.PARAMNotification[] { paramNotice };
            sdk.osService.ScheduleLocalNotifications(paramNoticeList);
        }
    }
    #endregion
}
