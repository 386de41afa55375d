/*
 * Runs the startup update and login chain. OnInited gathers the resource groups marked with map -1
 * and starts the bundle updater; its callbacks drive a progress slider and end in OnUpdateDone,
 * which runs once, cleans bundles on success and calls UpdateEnd. That loads common UI resources,
 * then OnSceneEnded loads the atlas and table data, initialises the data managers and calls
 * StartLogin. The resulting LoginEndEvent, subscribed in Start, switches to the Login scene
 * whether login worked or not.
 */
using System;
using UnityEngine.U2D;
using Fenvitec;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UpdatingScene : SingletonOnce<UpdatingScene>, IEventHandler<LoginEndEvent>
{
    public Slider m_Slider;
    public Text m_Text;
    private bool isUpdateFinished;
    
    private List<string> m_Groups = new List<string>();

    public string RemoteURL
    {
        get
        {
            return string.Format("{0}/{1}{2}", Config.GetServerURL(ServerURLType.RESOURCES_SERVER_URL), "android/", DeviceHelper.GetAppVersion());
        }
    }

    private void Start()
    {
        // Subscribed here and removed in OnDestroy, so OnNotify receives LoginEndEvent only while
        // this object exists.
        EventManager.Instance.Subscribe<LoginEndEvent>(this);
    }

    protected override void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<LoginEndEvent>(this);
        base.OnDestroy();
    }

    public void OnInited()
    {
        m_Groups.Clear();
        List<TableResources> l = TableManager.GetResourcesList();
        for (int i = 0; i < l.Count; ++i)
        {
            // Only groups with map -1 are updated here, each added once; per-map groups are left
            // to MapUpdatingScene.
            if (l[i].mapId == -1)
            {
                if (!m_Groups.Contains(l[i].group))
                {
                    m_Groups.Add(l[i].group);
                }
            }
        }
        Debug.Log("RemoteURL: " + RemoteURL);
        Fenvitec.BundleUpdate.Instance.BeginInit(RemoteURL, OnUpdateInited, m_Groups, 1, DeviceHelper.UseHotUpdate());
    }
    
    private void OnUpdateInited(Exception err)
    {
        if (err != null)
        {
            Debug.LogWarning(err.ToString());
            // A failed init resets the slider and still continues to UpdateEnd, without cleaning
            // bundles.
            OnProgress(0);
            OnUpdateDone(false);
            return;
        }
        
        OnProgress(0.1f);
        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.NeedUpdate);
        List<ResVer> l = Fenvitec.BundleUpdate.Instance.GetNeedDownloadList(m_Groups);
        if (l.Count <= 0)
        {
            Debug.Log("Need NOT update.");
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.NoUpdate);
            OnUpdateDone(true);
        }
        else
        {
            // The slider sits at 0.1 after init and download progress 0 to 1 fills the rest; 0.5
            // gives 0.55.
            Fenvitec.BundleUpdate.Instance.DoUpdate(m_Groups, 
                OnUpdateDone, 
                (progress)=> { OnProgress(0.1f + progress*0.9f);},
                OnProgressSize
                );
        }
    }

    private void OnProgress(float progress)
    {
        // The value is set on the slider as is, without the halving the map updater uses.
        if (m_Slider != null)
        {
            m_Slider.value = progress;
        }
    }

    private void OnProgressSize(float current, float total)
    {
    }

    private void OnUpdateDone(bool success)
    {
        if (isUpdateFinished)
        {
            return;
        }
        isUpdateFinished = true;

        if (success)
        {
            // Bundle cleanup happens only after a successful check or download.
            SingletonPersistent<BundleManager>.Instance.Clean(false);
        }
        
        UpdateEnd();
    }

    public void UpdateEnd()
    {
        OnProgress(1);
        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.LoadResource);
        // OnSceneEnded runs as the completion callback of the common UI resource load.
        ResourceManager.LoadUICommonResource(OnSceneEnded);
    }
    
    public void OnSceneEnded()
    {
        // Nothing below waits for this callback, so the login chain does not depend on CommonAtlas
        // being set.
        ResourceManager.LoadCommonAtlas(atlas =>
        {
            SingletonPersistent<GameManager>.Instance.CommonAtlas = atlas;
        });
        // The managers below are initialised inside the table-data callback, so they start only
        // after the common tables with the GetABTestSuffix suffix have loaded, and login waits on
        // MainDataManager.
        ResourceManager.LoadCommonTableData(() => { 
            // 初始化语言管理器
            Singleton<LanguageManager>.Instance.Init();
            // 初始化全局常量
            Singleton<Globals>.Instance.Init();
            // 初始化错误码
            Singleton<HttpErrorCode>.Instance.Init();
            //初始化静态数据库
            Singleton<MainDataManager>.Instance.Init(() => {
                StartLogin();
            });
            
        }, Singleton<ABTestManager>.Instance.GetABTestSuffix());
    }

    public void StartLogin()
    {
        SingletonPersistent<StorageManager>.Instance.Init();
        SingletonPersistent<StorageManager>.Instance.LoadFromLocal();
        // Local storage is loaded and marked in use before the login request starts.
        SingletonPersistent<StorageManager>.Instance.m_UseLocalData = true;
        Singleton<UIManager>.Instance.ShowIndicator();
        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.TryConnect);
        Singleton<LoginManager>.Instance.Start();
    }

    public void OnNotify(LoginEndEvent message)
    {
        Debug.Log("LoginController: OnLoginEnded...");

        Singleton<UIManager>.Instance.HideIndicator();
        // Success fetches rewards; failure records whether local storage exists. Both paths then
        // load the Login scene.
        if (message.m_LoginSuccess)
        {
            Debug.Log("Login end online");
            Singleton<HttpManager>.Instance.GetRewards();
        }
        else
        {
            Debug.Log("Login end offline");
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.Offline);
            if (SingletonPersistent<StorageManager>.Instance.m_HaveLocalData)
            {
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.OfflineHaveStorage);
            }
            else
            {
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.OfflineNoStorage);
            }
        }
        SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Login, null, null, LoginLoader.PreLoad, LoginLoader.OnPreLoadFinished, false);
        Singleton<LogMan>.Instance.LoginRecord();
    }
}
