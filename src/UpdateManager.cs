/*
 * Drives a bundle update from a MonoBehaviour and turns BundleUpdate's results into progress and
 * finish callbacks. Load or Retry starts OnInit, which initialises the version lists against
 * RemoteURL and then downloads whatever GetNeedDownloadList reports through DoUpdate. UpdateGroup
 * does the same for the group named by the empty string, against a separate bundles address.
 * Progress reaches 0.1 once initialisation succeeds, and the remaining 0.9 follows the download.
 * OnFinished receives false on an initialisation error and the DoUpdate result otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fenvitec;
using UnityEngine;

public class UpdateManager : MonoBehaviour
{
    public Action OnUpdateBegin;
    public Action<bool> OnFinished;
    public Action<float> OnProgress;
    public Action<float, float> OnProgressSize;
    private string[] m_groups;

    /// <summary>
    /// 资源相关分组
    /// </summary>
    public string[] groups = new string[] { };

    private bool m_checkRemote = true;
    private bool m_autoDownload = true;
    private Coroutine m_initRoutine;
    private Coroutine m_groupRoutine;

    /// <summary>
    /// 更新资源文件
    /// </summary>
    private string m_ServerURL = string.Empty;

    /// <summary>
    /// These fields are read later by OnInit, so they must be set before it starts.
    /// </summary>
    public void Load(string serverURL, string[] _groups, bool checkRemote, bool autoDownload)
    {
        m_ServerURL = serverURL;
        m_groups = _groups;
        m_checkRemote = checkRemote;
        m_autoDownload = autoDownload;
        if (m_initRoutine != null)
        {
            StopCoroutine(m_initRoutine);
        }
        m_initRoutine = StartCoroutine(OnInit());
    }

    /// <summary>
    /// Reruns initialisation with the settings stored by the last Load.
    /// </summary>
    public void Retry()
    {
        if (m_initRoutine != null)
        {
            StopCoroutine(m_initRoutine);
        }
        m_initRoutine = StartCoroutine(OnInit());
    }

    private IEnumerator OnInit()
    {
        yield return null;
        Action<Exception> OnInited = delegate (Exception err)
        {
            if (err != null)
            {
                Debug.LogWarning(err.ToString());
                if (OnProgress != null)
                {
                    OnProgress(0f);
                }
                if (OnFinished != null)
                {
                    OnFinished(false);
                }
                return;
            }
            // With autoDownload off, a successful initialisation finishes at once with true and
            // downloads nothing.
            if (!m_autoDownload)
            {
                if (OnFinished != null)
                {
                    OnFinished(true);
                }
                return;
            }
            if (OnProgress != null)
            {
                OnProgress(0.1f);
            }
            // Needed files are collected across m_groups after initialisation, and an empty list
            // ends the update with success.
            List<ResVer> needDownList = BundleUpdate.Instance.GetNeedDownloadList(m_groups);
            if (needDownList.Count <= 0)
            {
                Debug.Log("Need NOT update.");
                if (OnFinished != null)
                {
                    OnFinished(true);
                }
                return;
            }
            // OnUpdateBegin fires only when at least one file must be downloaded.
            if (OnUpdateBegin != null)
            {
                OnUpdateBegin();
            }
            BundleUpdate.Instance.DoUpdate(m_groups, delegate (bool ret)
            {
                Debug.Log("Update Finished : " + ret);
                if (OnFinished != null)
                {
                    OnFinished(ret);
                }
            }, delegate (float progress)
            {
                if (OnProgress != null)
                {
                    // Maps download progress into the last 90 percent: for example, 0.5 becomes
                    // 0.1 + 0.45 = 0.55.
                    OnProgress(0.1f + progress * 0.9f);
                }
            }, OnProgressSize);
        };
        BundleUpdate.Instance.BeginInit(RemoteURL, OnInited, m_groups, 1, m_checkRemote);
    }

    private IEnumerator OnUpdateGroup()
    {
        yield return null;
        // The server URL is concatenated directly, so it must end with a separator: "X/" gives
        // "X/bundles/android/".
        string remoteURL = string.Format("{0}bundles/{1}", m_ServerURL, "android/");
        BundleUpdate.Instance.UpdateGroup(string.Empty, remoteURL, delegate (Exception err)
        {
            if (err != null)
            {
                Debug.LogWarning(err.ToString());
                if (OnProgress != null)
                {
                    OnProgress(0f);
                }
                if (OnFinished != null)
                {
                    OnFinished(false);
                }
                return;
            }
            if (OnProgress != null)
            {
                OnProgress(0.1f);
            }

            // The empty string names the single group this path checks and downloads.
            string[] groups = new string[] { string.Empty };
            List<ResVer> list = BundleUpdate.Instance.GetNeedDownloadList(groups);
            if (list.Count <= 0)
            {
                Debug.Log("Group need NOT update.");
                if (OnFinished != null)
                {
                    OnFinished(true);
                }
                return;
            }
            BundleUpdate.Instance.DoUpdate(groups, delegate (bool ret)
            {
                Debug.Log("Group update Finished : " + ret);
                if (OnFinished != null)
                {
                    OnFinished(ret);
                }
            }, delegate (float progress)
            {
                if (OnProgress != null)
                {
                    OnProgress(0.1f + progress * 0.9f);
                }
            }, OnProgressSize);
        }, m_checkRemote);
    }

    public void UpdateGroup(bool checkRemote)
    {
        m_checkRemote = checkRemote;
        if (m_groupRoutine != null)
        {
            StopCoroutine(m_groupRoutine);
        }
        m_groupRoutine = StartCoroutine(OnUpdateGroup());
    }

    public string RemoteURL
    {
        get
        {
            // For example, server "X/" and app version v give "X/v/android/"; the version comes
            // from DeviceHelper.GetAppVersion.
            return string.Format("{0}{1}/{2}",
                this.m_ServerURL,
                DeviceHelper.GetAppVersion(),
                "android/");
        }
    }

    public void LoadGroups(IEnumerable<string> groupList, bool checkRemote, Action<Exception> OnInited)
    {
        // Initialises the listed groups only, with no download afterwards; OnInited receives any
        // error.
        BundleUpdate.Instance.BeginInit(RemoteURL, OnInited, groupList, 1, checkRemote);
    }

    public static UpdateManager Create()
    {
        GameObject gameObject = new GameObject();
        gameObject.name = "UpdateManager";
        return gameObject.AddComponent<UpdateManager>();
    }
}
