/*
 * Queues group-download jobs by tag and runs them one at a time on top of BundleUpdate. Update,
 * called each frame, starts the job at the head once nothing is running, the manager is not paused
 * and any retry delay has passed. Task.Start initialises BundleUpdate against RemoteURL and
 * downloads whatever the merge flagged. A job that reports an error is reset and moved to the
 * tail, while a finished job is dropped. Callers poll or subscribe to progress by tag, and a
 * separate list records group names marked as checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fenvitec;



public class DownloadManager : SingletonPersistent<DownloadManager>
{
    public const int RE_TRY_PERIOD = 3;

    public string m_ServerURL { get; set; }

    public string RemoteURL
    {
        get
        {
            // Joins the server URL, the app version, a slash and Const.PLATFORM, adding no
            // separator after m_ServerURL, so any needed separator must already be part of it.
            return string.Format("{0}{1}/{2}", m_ServerURL, DeviceHelper.GetAppVersion(), Fenvitec.Const.PLATFORM);
        }
    }


    List<Task> m_tasks = new List<Task>();
    Task current;
    bool _paused = false;

    List<string> checkedGroups = new List<string>();

    class Task
    {
        private List<string> groups = new List<string>();
        private string tag;
        private System.Action<float> onProgress;


        private float fp = 0;
        private bool _isRetry;
        private DateTime dt;
        private bool _isFinished = false;
        private bool _hasError = false;

        public Task(string tag, IEnumerable<string> groups)
        {
            this.tag = tag;
            this.groups.AddRange(groups);
            dt = Utils.Now();
        }

        public System.Action<float> OnProgress
        {
            get { return onProgress; }
            // Assigning a callback reports the current fraction at once, so a late subscriber sees
            // the value reached so far.
            set { onProgress = value; if (onProgress != null) onProgress(fp); }
        }

        public float fProgress { get { return fp; } }

        public bool IsDelay
        {
            get
            {
                // True only for a reset task during RE_TRY_PERIOD after Reset, as measured by
                // Utils.PastTime; a new task is never delayed.
                if (_isRetry && Utils.PastTime(dt) < RE_TRY_PERIOD)
                {
                    return true;
                }
                return false;
            }
        }


        public void Reset()
        {
            _hasError = false;
            _isRetry = true;
            dt = Utils.Now();
        }


        public void Start()
        {
            System.Action<Exception> onInited = err =>
            {
                if (err != null)
                {
                    Debug.LogWarning(err.ToString());
                    _hasError = true;
                    return;
                }

                // Initialisation counts as the first tenth of the progress range.
                fp = 0.1f;
                if (OnProgress != null) OnProgress(0.1f);
                List<ResVer> needDownList = BundleUpdate.Instance.GetNeedDownloadList(groups);
                if (needDownList.Count <= 0)
                {
                    Debug.Log("Need NOT update.");
                    _isFinished = true;
                    return;
                }

                BundleUpdate.Instance.DoUpdate(groups, (ret) =>
                {
                    Debug.Log("Update Finished : " + ret);
                    if (ret)
                    {
                        _isFinished = true;
                    }
                    else
                    {
                        _hasError = true;
                    }
                }, null, (total, downloaded) =>
                {
                    float tmp = total == 0 ? 0f : downloaded / total;
                    // The remaining 90% follows bytes: a total of 400 with 200 downloaded gives
                    // 0.1 + 0.5 × 0.9 = 0.55. Lower values are ignored, so progress never moves
                    // backwards.
                    float progress = 0.1f + tmp * 0.9f;
                    if (progress > fp)
                    {
                        fp = progress;
                        if (OnProgress != null) OnProgress(fp);
                    }
                });
            };

            string url = SingletonPersistent<DownloadManager>.Instance.RemoteURL;
            BundleUpdate.Instance.BeginInit(url, onInited, groups);
        }


        public bool IsFinished { get { return _isFinished; } }

        public bool IsError { get { return _hasError; } }


        public string Tag { get { return tag; } }
    }


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!Paused)
        {
            // 当前task结束；列表有任务；执行任务延迟已到。 开始新任务
            if (current == null && m_tasks.Count > 0 && !m_tasks[0].IsDelay)
            {
                // Only one task runs at a time. Pausing stops new starts, but the check below
                // still handles the running task.
                current = m_tasks[0];
                m_tasks.RemoveAt(0);
                current.Start();
            }
        }
        if (current != null)
        {
            if (current.IsError)
            {
                // An error requeues the task at the tail with a retry delay rather than dropping
                // it.
                current.Reset();
                m_tasks.Add(current);
                current = null;
            }
            else if (current.IsFinished)
            {
                current = null;
            }
        }
    }

    /// <summary>
    /// 当前任务放入列表尾部，向服务器从新询问是否需要下载
    /// </summary>
    public void Reset()
    {
        // A finished task is left alone; an unfinished one is requeued, and its next Start runs
        // the version check again.
        if (current != null && !current.IsFinished)
        {
            current.Reset();
            m_tasks.Add(current);
            current = null;
        }
    }

    public bool Paused
    {
        get { return _paused; }
        set
        {
            _paused = value;
            if (_paused)
            {
                Reset();
            }
        }
    }

    public void Download(string tag, IEnumerable<string> groups)
    {
        Task t = new Task(tag, groups);
        m_tasks.Add(t);
    }

    public bool TryAddProgress(string tag, System.Action<float> onProgress)
    {
        // Looks at the running task first, then at the queued ones; only the first match for a tag
        // is used.
        Task t = GetTask(tag);
        if (t != null)
        {
            t.OnProgress = onProgress;
            return true;
        }
        return false;
    }

    public float GetProgress(string tag)
    {
        Task t = GetTask(tag);
        // Unknown tags, and tasks that finished and were dropped, read as 0.
        return t == null ? 0f : t.fProgress;
    }

    Task GetTask(string tag)
    {
        if (current != null && current.Tag == tag)
        {
            return current;
        }
        for (int i = 0; i < m_tasks.Count; i++)
        {
            if (m_tasks[i].Tag == tag)
            {
                return m_tasks[i];
            }
        }
        return null;
    }

    public void MarkChecked(string groupName)
    {
        if (!checkedGroups.Contains(groupName))
            checkedGroups.Add(groupName);
    }

    public void MarkChecked(List<string> groupNames)
    {
        foreach (var name in groupNames)
        {
            MarkChecked(name);
        }
    }

    public bool IsCheckedGroup(string groupName)
    {
        return checkedGroups.Contains(groupName);
    }
}
