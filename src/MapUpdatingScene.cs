/*
 * Runs the asset update for the current map and then loads the Level scene. Start loads and keeps
 * a loading screen, switches to the MapUpdating scene and calls DoUpdate, which collects the
 * resource groups for the map and starts the bundle updater. Its callbacks report progress and end
 * in OnUpdateDone, which runs once and starts the scene change. The first half of the loading bar
 * tracks the update and the second half tracks the level preload.
 */
using System;
using System.Collections.Generic;
using Fenvitec;
using UnityEngine;

public class MapUpdatingScene : SingletonOnce<MapUpdatingScene>
{
    private bool isUpdateFinished;

    private LoadingController m_Loading;
    private List<string> m_Groups = new List<string>();

    public string RemoteURL
    {
        get
        {
            // Resources server URL, then "android/" and the app version.
            return string.Format("{0}/{1}{2}", Config.GetServerURL(ServerURLType.RESOURCES_SERVER_URL), "android/", DeviceHelper.GetAppVersion());
        }
    }

    private void Start()
    {
        ResourceManager.LoadUI("loading/Prefabs/loading", obj =>
        {
            if (obj)
            {
                m_Loading = obj.GetComponent<LoadingController>();
                // The loading screen outlives the scene change and is destroyed in OnDestroy.
                DontDestroyOnLoad(obj);
            }
            Singleton<UIManager>.Instance.ClearPopUpWindows();
            SingletonPersistent<SceneMan>.Instance.ChangeNextSceneDirect(SceneMan.Scene.MapUpdating);
            DoUpdate();
        });        
    }

    protected override void OnDestroy()
    {
        if (m_Loading != null)
        {
            if (m_Loading.gameObject != null)
            {
                Destroy(m_Loading.gameObject);
            }
            m_Loading = null;
        }

        base.OnDestroy();
    }

    private void ChangeScene()
    {
        SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Level, null, null, progress =>
        {
            // The preload works in percent: 40 becomes 0.4 here, which OnProgress maps to 0.7 on
            // the bar.
            progress = LevelManager.PreLoad(progress);
            if (this != null)
            {
                OnProgress((float)progress/100, true);
            }
            return progress;
        },
        () =>
        {
            // Checks that the Unity object still exists before destroying the updater, which also
            // removes the loading screen through OnDestroy.
            if (this != null && gameObject != null)
            {
                Destroy(gameObject);
            }
            LevelManager.OnPreLoadFinished();
        }, false);
    }
    
    public void DoUpdate()
    {
        int mapId = LevelManager.m_MapId;
        m_Groups.Clear();
        List<TableResources> l = TableManager.GetResourcesList();
        for (int i = 0; i < l.Count; ++i)
        {
            // Groups for this map and groups marked with map 0 are both included, each added once.
            if (l[i].mapId == mapId || l[i].mapId == 0)
            {
                if (!m_Groups.Contains(l[i].group))
                {
                    m_Groups.Add(l[i].group);
                }
            }
        }
        Fenvitec.BundleUpdate.Instance.BeginInit(RemoteURL, OnUpdateInited, m_Groups, 1, DeviceHelper.UseHotUpdate());
    }

    private void OnUpdateInited(Exception err)
    {
        if (err != null)
        {
            Debug.LogWarning(err.ToString());
            // A failed init still calls OnUpdateDone and so still moves on to the level.
            OnProgress(0);
            OnUpdateDone(false);
            return;
        }
        
        OnProgress(0.1f);
        List<ResVer> l = Fenvitec.BundleUpdate.Instance.GetNeedDownloadList(m_Groups);
        if (l.Count <= 0)
        {
            Debug.Log("Need NOT update.");
            OnUpdateDone(true);
        }
        else
        {
            Fenvitec.BundleUpdate.Instance.DoUpdate(m_Groups,
                OnUpdateDone,
                progress =>
                {
                    // Download progress 0 to 1 maps to 0.1 to 1; for example 0.5 gives 0.55, shown
                    // as 0.275 on the bar.
                    OnProgress(0.1f + progress * 0.9f);
                },
                OnProgressSize);
        }      
    }    

    private void OnProgress(float progress, bool isPost = false)
    {
        if (m_Loading != null)
        {
            if (isPost)
            {
                // The preload phase fills 0.5 to 1 of the bar and the update phase fills 0 to 0.5.
                m_Loading.SetProgress(0.5f + progress * 0.5f);
            }
            else
            {
                m_Loading.SetProgress(progress * 0.5f);
            }           
        }
    }

    private void OnProgressSize(float current, float total)
    {
    }

    private void OnUpdateDone(bool success)
    {
        // Ignores a second completion call so the scene change starts only once.
        if(isUpdateFinished)
        {
            return;
        }
        isUpdateFinished = true;

        OnProgress(1);

        ChangeScene();
    }

    public static void Create()
    {
        GameObject go = new GameObject("MapUpdatingScene");
        DontDestroyOnLoad(go);
        go.AddComponent<MapUpdatingScene>();
    }
}
