/*
 * Runs a per-frame scheduler for three queues of asset work, and merges server version lists into
 * the local one. Callers queue WWW downloads, package loads or cache reads, each keyed by a tag.
 * Update, called by the owner once per frame, starts queued work up to a limit, polls it and hands
 * results back through callbacks. Any tag already present in BundleManager's pool is answered
 * without being fetched. BeginInit or UpdateGroup must run first: they set the remote root and the
 * parallel limit, load the local version list, mark changed files and save the list.
 * GetNeedDownloadList and DoUpdate then fetch the marked files one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Fenvitec
{
    /// <summary>
    /// Lazily created singleton. The constructor is private, so Instance is the only way in, and
    /// the nested task classes reach back through Instance for cache reads.
    /// </summary>
    public class BundleUpdate
    {

        #region fields & properties

        /// <summary>
        /// Limit passed to Utils.PastTime in DownTaskRunner: a request whose progress has not
        /// changed for longer than this is restarted.
        /// </summary>
        public const int TIME_OUT = 15;
        static BundleUpdate instance = null;
        /// <summary>
        /// Callbacks registered by WaitForTaskFinish; Update invokes them and then clears them once
        /// all queues drain.
        /// </summary>
        System.Action TaskFinish;


        /// <summary>
        /// Maximum number of cache-read tasks run at once; while below it, Update moves at most one
        /// queued task into frameRunners per call.
        /// </summary>
        public int FrameTaskCount = 1;
        /// <summary>
        /// downTasks and runnners hold the remote WWW queue and its in-flight requests, and
        /// loadTasks and loadRunners below do the same for package loads. Both runner lists are
        /// capped at taskCount.
        /// </summary>
        List<DownTask> downTasks = new List<DownTask>();
        List<DownTaskRunner> runnners = new List<DownTaskRunner>();
        /// <summary>
        /// frameTasks holds cache reads that are still waiting; frameRunners holds the started ones
        /// that Update polls.
        /// </summary>
        List<FrameTask> frameTasks = new List<FrameTask>();
        List<FrameTask> frameRunners = new List<FrameTask>();


        List<DownTask> loadTasks = new List<DownTask>();
        List<DownTaskRunner> loadRunners = new List<DownTaskRunner>();

        private BundleUpdate()
        {
            // The paths are read once here, so the StreamingAssets and persistent-data roots stay
            // fixed for the singleton's lifetime.
            localUrl = Const.LocalUrl;
            cacheUrl = Const.VerCachePath;
            sha1 = new SHA1Managed();
        }

        /// <summary>
        ///  应直接放在StreamingAssets下。
        /// </summary>
        public string localUrl { get; private set; }
        /// <summary>
        /// Set by BeginInit; LoadFromRemote combines paths under it, so BeginInit has to run before
        /// any remote load.
        /// </summary>
        public string remoteUrl { get; private set; }
        /// <summary>
        /// PersistentData
        /// </summary>
        public string cacheUrl { get; private set; }
        /// <summary>
        /// Parallel limit for both WWW runner lists. It stays 0 until BeginInit sets it, and while
        /// it is 0 Update starts no download and no package load.
        /// </summary>
        public int taskCount { get; private set; }

        /// <summary>
        /// Created and loaded by BeginInit or UpdateGroup and null until then; Version and both
        /// NeedDownload overloads handle the null case.
        /// </summary>
        public LocalVersion verLocal { get; private set; }
        public SHA1Managed sha1 { get; private set; }


        public static BundleUpdate Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BundleUpdate();
                }
                return instance;
            }
        }

        /// <summary>
        /// 当tasklist清空后，当前task完成后才触发一次。触发后清空finish
        /// </summary>
        /// <param name="finish"></param>
        public void WaitForTaskFinish(System.Action finish)
        {
            // Several waiters are combined into one multicast delegate, so each one is called
            // once, in registration order, at the next idle point.
            if(TaskFinish != null)
            {
                TaskFinish += finish;
            }
            else
            {
                TaskFinish = finish;
            }
        }

        #endregion


        #region Public method

        public string Version
        {
            get
            {
                // Falls back to 0.0.0 when no local version list has been loaded.
                if(verLocal !=null && verLocal.ver != null)
                {
                    return verLocal.ver.ToString();
                }
                return "0.0.0";
            }
        }

        public bool NeedDownload(string bundleName, string group)
        {
            // Lookups use the lowercased name with the bundle extension, so UI/Main becomes
            // ui/main.bdl before the lookup.
            if (!bundleName.EndsWith(Const.BundleExtension))
                bundleName = bundleName + Const.BundleExtension;
            bundleName = bundleName.ToLower();
            if (verLocal != null && verLocal.groups.ContainsKey(group))
            {
                ResVer temp = null;
                verLocal.groups[group].rvList.TryGetValue(bundleName, out temp);
                // Returns the entry's IsRemote flag; an unknown group or an unknown file gives
                // false.
                if (temp != null)
                    return temp.IsRemote;
            }
            return false;
        }

        public bool NeedDownload(string group)
        {
            // Unlike the per-bundle overload, missing local data or an unknown group counts as
            // needing a download. Otherwise the result is true as soon as any entry is remote.
            if (verLocal == null || !verLocal.groups.ContainsKey(group))
            {
                return true;
            }
            GroupVer gv = verLocal.groups[group];
            foreach (var item in gv.rvList)
            {
                if (item.Value.IsRemote) return true;
            }
            return false;
        }

        public void StopAllTasks()
        {
            // Drops only queued work. Requests already in runnners, loadRunners or frameRunners
            // keep running and still call back.
            downTasks.Clear();
            loadTasks.Clear();
            frameTasks.Clear();
        }

        public void StopDownTask(string tag)
        {
            // Removes only the first queued task with this tag; a request that has already started
            // is not affected.
            for (int i = 0; i < downTasks.Count; i++)
            {
                if (downTasks[i].tag == tag)
                {
                    downTasks.RemoveAt(i);
                    return;
                }
            }
        }

        public void StopLoadTask(string tag)
        {
            for (int i = 0; i < loadTasks.Count; i++)
            {
                if (loadTasks[i].tag == tag)
                {
                    loadTasks.RemoveAt(i);
                    return;
                }
            }
        }

        public void StopFrameTask(string tag)
        {
            for (int i = 0; i < frameTasks.Count; i++)
            {
                if (frameTasks[i].tag == tag)
                {
                    frameTasks.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Result of a FrameTask poll: Slow stops any further polling in this frame, Finish removes
        /// the task, and Nothing keeps it for the next call.
        /// </summary>
        public enum FrameState { Nothing, Slow, Finish }

        public void Update()
        {
            // 下载部分
            if (runnners.Count < taskCount && downTasks.Count > 0)
            {
                // At most one task is taken from each queue per call, so a burst of queued work
                // ramps up over several frames. A tag already in BundleManager's pool is answered
                // at once with a null WWW instead of being fetched.
                DownTask task = downTasks[0];
                downTasks.RemoveAt(0);
                if (SingletonPersistent<BundleManager>.Instance.Pool.ContainsKey(task.tag))
                {
                    task.onLoad(null, task.tag);
                }
                else
                {
                    runnners.Add(new DownTaskRunner(task));
                }
            }
            // Finished or failed runners are collected first and removed afterwards, because
            // removing them while iterating runnners would break the foreach. onLoad gets the WWW
            // in both cases, so callers must check its error.
            List<DownTaskRunner> temp = new List<DownTaskRunner>();
            foreach (var item in runnners)
            {
                if (!string.IsNullOrEmpty(item.www.error))
                {
                    Debug.Log(string.Format("Down resource error: {0}, res: {1}", item.www.error, item.task.path));
                }
                if (item.www.isDone || !string.IsNullOrEmpty(item.www.error))
                {
                    temp.Add(item);
                }
                else
                    item.Progress();
            }
            foreach (var item in temp)
            {
                runnners.Remove(item);
                item.task.onLoad(item.www, item.task.tag);
            }
            temp.Clear();

            // Stream Assets部分
            if (loadRunners.Count < taskCount && loadTasks.Count > 0)
            {
                // Same flow as the download part, for StreamingAssets reads queued by
                // LoadFromStreamingAssets. These tasks carry no onProgress, so their runners only
                // run the stall check.
                DownTask task = loadTasks[0];
                loadTasks.RemoveAt(0);
                if (SingletonPersistent<BundleManager>.Instance.Pool.ContainsKey(task.tag))
                {
                    task.onLoad(null, task.tag);
                }
                else
                {
                    loadRunners.Add(new DownTaskRunner(task));

                }
            }
            List<DownTaskRunner> temp2 = new List<DownTaskRunner>();
            foreach (var item in loadRunners)
            {
                if (!string.IsNullOrEmpty(item.www.error))
                {
                    Debug.Log(string.Format("Load resource error: {0}, res: {1}", item.www.error, item.task.path));
                }
                if (item.www.isDone || !string.IsNullOrEmpty(item.www.error))
                {
                    temp2.Add(item);
                }
                else
                    item.Progress();
            }
            foreach (var item in temp2)
            {
                loadRunners.Remove(item);
                item.task.onLoad(item.www, item.task.tag);
            }
            temp2.Clear();

            // 读文件部分
            if (frameRunners.Count < FrameTaskCount && frameTasks.Count > 0)
            {
                // A cache read whose tag is already pooled is never read; Done is called instead,
                // and it passes null to that task's onLoad.
                FrameTask task = frameTasks[0];
                frameTasks.RemoveAt(0);
                if (SingletonPersistent<BundleManager>.Instance.Pool.ContainsKey(task.tag))
                {
                    task.Done();
                }
                else
                {
                    frameRunners.Add(task);
                }
            }

            // Started tasks are polled in order until one reports Slow or Finish. Removing a
            // finished task inside the foreach only works because the loop breaks right after it,
            // so at most one task completes per call.
            foreach (var item in frameRunners)
            {
                FrameState state;
                try
                {
                    state = item.Update();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    state = FrameState.Finish;
                }
                if (state == FrameState.Slow) break;
                if (state == FrameState.Finish)
                {
                    frameRunners.Remove(item);
                    break;
                }
            }

            // Idle check for WaitForTaskFinish: all three queues and all three runner lists must be
            // empty.
            if (downTasks.Count == 0 && runnners.Count == 0 && loadTasks.Count == 0 && loadRunners.Count == 0 && frameTasks.Count == 0 && frameRunners.Count == 0)
            {
                if (TaskFinish != null)
                {
                    // The field is cleared before invoking, so a callback that calls
                    // WaitForTaskFinish again waits for the next idle point instead of firing in
                    // this one.
                    System.Action action = TaskFinish;
                    TaskFinish = null;
                    action();
                }
            }
        }

        #endregion

        #region from WWW

        /// <summary>
        /// Only queues the task; nothing is fetched until a later Update starts it.
        /// </summary>
        private void Load(string path, string tag, System.Action<WWW, string> onLoad, System.Action<float> onProgress)
        {
            downTasks.Add(new DownTask(path, tag, onLoad, onProgress));
        }

        public void LoadFromStreamingAssets(string path, string tag, System.Action<WWW, string> onLoad)
        {
            // Package loads use their own queue, so they are not held behind remote downloads; the
            // path is relative to the StreamingAssets root.
            loadTasks.Add(new DownTask(Path.Combine(localUrl, path), tag, onLoad, null));
        }
        public void LoadFromRemote(string path, string tag, System.Action<WWW, string> onLoad, System.Action<float> onProgress)
        {
            Load(Path.Combine(remoteUrl, path), tag, onLoad, onProgress);
        }

        /// <summary>
        /// Same as LoadFromRemote, but with an explicit root instead of remoteUrl.
        /// </summary>
        public void LoadFromRemoteEx(string remote, string path, string tag, System.Action<WWW, string> onLoad, System.Action<float> onProgress)
        {
            Load(Path.Combine(remote, path), tag, onLoad, onProgress);
        }

        #endregion

        #region from cache

        /// <summary>
        /// Synchronous read of the whole file under the persistent cache root; a missing file
        /// throws from File.OpenRead inside the calling task's Update.
        /// </summary>
        byte[] LoadFromCacheDirect(string path)
        {
            string fullPath = Path.Combine(cacheUrl, path);
            using (Stream fs = File.OpenRead(fullPath))
            {
                byte[] data = new byte[fs.Length];
                fs.Read(data, 0, (int)fs.Length);
                return data;
            }
        }

        /// <summary>
        /// Returns an AssetBundle load request, which FrameTaskAssetBundle polls until isDone.
        /// </summary>
        AssetBundleCreateRequest LoadFromCacheAsync(string path)
        {
            string fullPath = Path.Combine(cacheUrl, path);
            return AssetBundle.LoadFromFileAsync(fullPath);
        }

        public void LoadAssetBundleFromCache(string path, string tag, System.Action<AssetBundle, string> onLoad)
        {
            // The four cache loaders only queue work. Update runs them within the FrameTaskCount
            // limit, and each result arrives through onLoad together with the tag.
            frameTasks.Add(new FrameTaskAssetBundle(path, tag, onLoad));
        }

        public void LoadBytesFromCache(string path, string tag, System.Action<byte[], string> onLoad)
        {
            frameTasks.Add(new FrameTaskBytes(path, tag, onLoad));
        }

        public void LoadTexture2DFromCache(string path, string tag, System.Action<Texture2D, string> onLoad)
        {
            frameTasks.Add(new FrameTaskTexture2D(path, tag, onLoad));
        }

        public void LoadStringFromCache(string path, string tag, System.Action<string, string> onLoad)
        {
            frameTasks.Add(new FrameTaskString(path, tag, onLoad));
        }

        public void SaveToCache(string path, byte[] data)
        {
            // Creates the parent directory when it is missing and overwrites any existing file at
            // the path.
            string fullPath = Path.Combine(cacheUrl, path);
            string tempPath = Path.GetDirectoryName(fullPath);
            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);
            using (Stream fs = File.Create(fullPath))
            {
                fs.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// One queued WWW request: the full URL, the tag used for pool checks and cancellation, and
        /// the two callbacks.
        /// </summary>
        private class DownTask
        {
            public string path;
            public string tag;
            public System.Action<WWW, string> onLoad;
            public System.Action<float> onProgress;
            public DownTask(string path, string tag, System.Action<WWW, string> onLoad, System.Action<float> onProgress)
            {
                this.path = path;
                this.tag = tag;
                this.onLoad = onLoad;
                this.onProgress = onProgress;
            }
        }
        /// <summary>
        /// Base for cache reads polled by Update. Done answers the caller without reading when the
        /// tag is already pooled.
        /// </summary>
        private abstract class FrameTask
        {
            public string path;
            public string tag;
            public abstract FrameState Update();
            public abstract void Done();
        }
        private class FrameTaskAssetBundle : FrameTask
        {
            AssetBundleCreateRequest request;
            public System.Action<AssetBundle, string> onLoad;


            public FrameTaskAssetBundle(string path, string tag, System.Action<AssetBundle, string> onLoad)
            {
                this.onLoad = onLoad;
                this.tag = tag;
                this.path = path;
            }

            /// <summary>
            /// The first poll only starts the async load and returns Slow, so no other task is
            /// polled in that frame. A later poll calls onLoad with the bundle and returns Finish
            /// once the request is done.
            /// </summary>
            public override FrameState Update()
            {
                if (request == null)
                {
                    request = Instance.LoadFromCacheAsync(path);
                    return FrameState.Slow;
                }
                if (request.isDone)
                {
                    Done();
                    return FrameState.Finish;
                }
                return FrameState.Nothing;
            }
            public override void Done()
            {
                // Passes null when the load was never started, which happens when Update skipped
                // the task for an already pooled tag.
                onLoad(request == null ? null : request.assetBundle, tag);
            }
        }

        private class FrameTaskBytes : FrameTask
        {
            public System.Action<byte[], string> onLoad;

            public FrameTaskBytes(string path, string tag, System.Action<byte[], string> onLoad)
            {
                this.onLoad = onLoad;
                this.tag = tag;
                this.path = path;
            }

            public override FrameState Update()
            {
                // Reads the file and reports it in a single poll, so that frame waits for the
                // whole file read.
                byte[] data = Instance.LoadFromCacheDirect(path);
                onLoad(data, tag);
                return FrameState.Finish;
            }
            public override void Done()
            {
                onLoad(null, tag);
            }
        }

        private class FrameTaskTexture2D : FrameTask
        {
            public System.Action<Texture2D, string> onLoad;

            public FrameTaskTexture2D(string path, string tag, System.Action<Texture2D, string> onLoad)
            {
                this.onLoad = onLoad;
                this.tag = tag;
                this.path = path;
            }

            public override FrameState Update()
            {
                byte[] data = Instance.LoadFromCacheDirect(path);
                // The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded
                // image.
                Texture2D texture2d = new Texture2D(1, 1);
                texture2d.LoadImage(data);
                onLoad(texture2d, tag);
                return FrameState.Finish;
            }
            public override void Done()
            {
                onLoad(null, tag);
            }
        }

        private class FrameTaskString: FrameTask
        {
            public System.Action<string, string> onLoad;

            public FrameTaskString(string path, string tag, System.Action<string, string> onLoad)
            {
                this.onLoad = onLoad;
                this.tag = tag;
                this.path = path;
            }

            public override FrameState Update()
            {
                byte[] data = Instance.LoadFromCacheDirect(path);
				string str = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
                // Drops a leading U+FEFF byte-order mark, which GetString keeps when the file was
                // saved with one.
                if (str.Length > 0 && str[0] == (char)(0xFEFF))
                {
                    str = str.Substring(1);
                }
                onLoad(str, tag);
                return FrameState.Finish;
            }
            public override void Done()
            {
                onLoad(null, tag);
            }
        }


        /// <summary>
        /// Drives one WWW request and restarts it when its progress stalls.
        /// </summary>
        private class DownTaskRunner
        {
            public WWW www;
            public DownTask task;
            /// <summary>
            /// 计时器
            /// </summary>
            DateTime dt;
            /// <summary>
            /// Last progress value seen. Any change resets dt, so the timeout measures time without
            /// progress, not the total time taken.
            /// </summary>
            float lastProgress;

            public DownTaskRunner(DownTask task)
            {
                this.task = task;
                www = new WWW(this.task.path);
                dt = Utils.Now();
            }

            public void Progress()
            {
                if (www != null && task.onProgress != null)
                {
                    // Reports the raw WWW progress, from 0 to 1, then checks for a stall; Update
                    // calls this only while the request is neither done nor failed.
                    task.onProgress(www.progress);
                }
                CheckTimeout();
            }

            void CheckTimeout()
            {
                if (www != null && www.progress != lastProgress)
                {
                    lastProgress = www.progress;
                    dt = Utils.Now();
                    return;
                }
                // Example: with TIME_OUT 15, a request stuck at 0.4 for more than 15 by
                // Utils.PastTime is replaced.
                if (Utils.PastTime(dt) > TIME_OUT)
                {
                    Debug.LogWarning("DownTaskRunner: www is TIME OUT, path = " + task.path);
                    if (www != null)
                    {
                        //重新下载
                        dt = Utils.Now();
                        // The new request targets the task path again, and the stall timer starts
                        // again.
                        string fullPath = task.path;
                        www.Dispose();
                        www = new WWW(fullPath);
                    }
                }
            }

        }

        #endregion


        #region update logic

        public void BeginInit(string remoteUrl, System.Action<System.Exception> onInit, IEnumerable<string> groups, int taskCount = 1, bool checkRemote = true)
        {
            // Sets remoteUrl and taskCount and loads the local list if it is not loaded yet.
            // Unless checkRemote is false, it then fetches the remote list for the groups and
            // merges it. onInit gets the error, or null after the merged list has been saved.
            this.remoteUrl = remoteUrl;
            this.taskCount = taskCount;

            System.Action<RemoteVersion, System.Exception> onInitRemote = (verRemote, err) =>
            {
                if (err != null)
                {
                    onInit(err);
                    return;
                }
                Debug.Log("onInitRemote...");

                //组合
                if (verLocal.ver.Compare(verRemote.ver) > 0)
                {
                    // A local list newer than the remote one leaves everything unchanged. Equal
                    // versions still merge, so file changes under the same version are still
                    // picked up.
                    Debug.Log(string.Format("Local ver({0}) is newer than remote ver({1}), Ignor update.", verLocal.ver, verRemote.ver));
                    onInit(null);
                    return;
                }

                int newResCount = 0;
                int updateResCount = 0;
                // The local version takes the remote version before the merge, and the merged list
                // is saved below.
                verLocal.ver = verRemote.ver;
                foreach (var g in groups)
                {
                    // A requested group that is absent locally is created empty when the remote
                    // has it, so every remote file in it becomes new. A group missing on both
                    // sides is skipped.
                    if (!verLocal.groups.ContainsKey(g))
                    {
                        if (!verRemote.groups.ContainsKey(g))
                        {
                            Debug.LogWarning("Group NOT found error : " + g);
                            continue;
                        }
                        verLocal.groups[g] = new GroupVer(g, string.Empty, 0);
                        if (verRemote.groups[g].files.Count <= 0)
                        {
                            Debug.LogWarning("Remote Group has no file: g = " + g);
                        }
                    }
                    if (verRemote.groups.ContainsKey(g))
                    {
                        verLocal.groups[g].FileCount = verRemote.groups[g].fileCount;
                        verLocal.groups[g].GroupHash = verRemote.groups[g].hash;
                    }
                    // A group the remote list does not name keeps its local files.
                    if (!verRemote.groups.ContainsKey(g))
                        continue;
                    foreach (var item in verRemote.groups[g].files)
                    {
                        if (verLocal.groups[g].rvList.ContainsKey(item.Key))
                        {
                            ResVer rv = verLocal.groups[g].rvList[item.Key];
                            // A known file is flagged when either its hash or its size differs,
                            // and takes the remote hash and size that its download is checked against.
                            // Entries are never removed here, and files that are already flagged
                            // stay flagged.
                            if (rv.hash != item.Value.hash || rv.size != item.Value.length)
                            {
                                rv.needUpdate = true;
                                rv.hash = item.Value.hash;
                                rv.size = item.Value.length;
                                updateResCount++;
                            }
                        }
                        else
                        {
                            // New files start as USE_REMOTE and are flagged for update.
                            verLocal.groups[g].rvList[item.Key] = new ResVer(g, item.Key, item.Value.hash, item.Value.length);
                            verLocal.groups[g].rvList[item.Key].state = ResState.USE_REMOTE;
                            verLocal.groups[g].rvList[item.Key].needUpdate = true;
                            newResCount++;
                        }
                    }
                }

                Debug.Log(string.Format("New: {0}; Update: {1};", newResCount, updateResCount));
                verLocal.Save();
                onInit(null);
            };

            // 启动获取本地verions
            System.Action startLocal = () =>
            {
                // Runs once the local list is available. With checkRemote false, the remote list
                // is never requested and onInit gets null at once.
                Debug.Log("onInitLocal...");
                if (!checkRemote)
                {
                    onInit(null);
                    return;
                }
                RemoteVersion up = new RemoteVersion();
                up.BeginInit(onInitRemote, groups, verLocal.ver);
            };



            // 获取本地versions
            if (verLocal == null)
            {
                // The first call creates the local list and loads it asynchronously; later calls
                // reuse it and go straight to startLocal.
                verLocal = new LocalVersion();
                verLocal.BeginInit(startLocal);
            }
            else
            {
                startLocal();
            }
        }

        public List<ResVer> GetNeedDownloadList(IEnumerable<string> groups)
        {
            // Collects the flagged entries of the listed groups, in group order. Unknown groups
            // are logged and skipped, and thumbs.db entries in any letter case are never returned.
            List<ResVer> needDownList = new List<ResVer>();
            foreach (var g in groups)
            {
                if (!verLocal.groups.ContainsKey(g))
                {
                    Debug.LogWarning("Group NOT found error : " + g);
                    continue;
                }
                foreach (var res in verLocal.groups[g].rvList.Values)
                {
                    if (res.fileName.ToLower() == "thumbs.db")
                    {
                        continue;
                    }
                    if (res.needUpdate)
                    {
                        needDownList.Add(res);
                    }
                }
            }
            return needDownList;
        }

        public void DoUpdate(IEnumerable<string> groups, System.Action<bool> OnFinished, System.Action<float> OnProgress, System.Action<float, float> OnProgressSize = null)
        {
            List<ResVer> list = GetNeedDownloadList(groups);
            // An empty list reports progress 1 and success at once, without downloading anything.
            if (list.Count <= 0)
            {
                if (OnProgress != null)
                {
                    OnProgress(1);
                }
                if (OnFinished != null)
                    OnFinished(true);
                return;
            }

            float totalSize = 0;
            float downSize = 0;
            // calc total Size
            for (int i = 0; i < list.Count; i++)
            {
                // Example: sizes 100, 200 and 300 give a totalSize of 600, so OnProgressSize first
                // gets (600, 0).
                totalSize += list[i].size;
            }
            if (OnProgressSize != null)
                OnProgressSize(totalSize, downSize);
            DoDownload(list, 0, OnFinished, OnProgress, OnProgressSize, totalSize, downSize);
        }
        void DoDownload(List<ResVer> downList, int downIndex, System.Action<bool> OnFinished, System.Action<float> OnProgress, System.Action<float, float> OnProgressSize, float totalSize, float downSize)
        {
            // Downloads one file, and its completion callback starts the next one. Files therefore
            // go strictly one after another, and the first error ends the chain with
            // OnFinished(false).
            ResVer downVer = downList[downIndex];
            downVer.Download((resVer, err) =>
            {
                if (err != null)
                {
                    Debug.LogError(err);
                    Debug.LogError("Download error, path = " + resVer.fileName);
                    if (OnFinished != null)
                        OnFinished(false);
                    return;
                }
                int count = downList.Count;
                downIndex++;
                // Count-based progress: after the second of three files, OnProgress gets 2/3.
                if (OnProgress != null)
                    OnProgress((float)downIndex / (float)count);
                downSize += resVer.size;
                if (downIndex < count)
                {
                    if (OnProgressSize != null)
                        OnProgressSize(totalSize, downSize);
                    DoDownload(downList, downIndex, OnFinished, OnProgress, OnProgressSize, totalSize, downSize);
                }
                else
                {
                    // Set to totalSize, so the last size report reads exactly complete.
                    downSize = totalSize;
                    if (OnProgressSize != null)
                        OnProgressSize(totalSize, downSize);
                    // finish
                    if (OnFinished != null)
                        OnFinished(true);
                }

            }, pp =>
            {
                if (OnProgressSize != null)
                {
                    // Byte progress inside the current file: with 100 of 600 done and the second
                    // file, size 200, half done, this reports (600, 200).
                    OnProgressSize(totalSize, downSize + pp * downVer.size);
                }
            }, true);
        }

        public void UpdateGroup(string group, string remoteURL, Action<System.Exception> onFinished, bool checkRemote = true)
        {
            // Per-group form of BeginInit. It compares the group's own version, creates the group
            // from the remote header if it is absent, merges its files the same way, and stores
            // remoteURL on the group before saving.
            string rURL = remoteURL;

            System.Action<RemoteVersion.Group, System.Exception> onInitRemote = (vGroup, err) =>
            {
                if (err != null)
                {
                    onFinished(err);
                    return;
                }

                GroupVer gv = null;

                if (verLocal.groups.ContainsKey(group))
                {
                    gv = verLocal.groups[group];
                }

                // The update is skipped only when the local group is strictly newer; a group that
                // does not exist locally always merges.
                if (gv != null && gv.ver.Compare(vGroup.ver) > 0)
                {
                    Debug.Log(string.Format("{0} 's local ver({1}) is newer than remote ver({2}), Ignor update.", group, verLocal.groups[group].ver, vGroup.ver));
                    onFinished(null);
                    return;
                }

                if (gv == null)
                {
                    verLocal.groups[group] = new GroupVer(group, vGroup.hash, vGroup.fileCount);
                    gv = verLocal.groups[group];
                }

                int newResCount = 0;
                int updateResCount = 0;

                gv.ver = vGroup.ver;
                gv.FileCount = vGroup.fileCount;
                gv.GroupHash = vGroup.hash;
                foreach (var item in vGroup.files)
                {
                    if (gv.rvList.ContainsKey(item.Key))
                    {
                        ResVer rv = gv.rvList[item.Key];
                        if (rv.hash != item.Value.hash || rv.size != item.Value.length)
                        {
                            rv.needUpdate = true;
                            updateResCount++;
                        }
                    }
                    else
                    {
                        gv.rvList[item.Key] = new ResVer(group, item.Key, item.Value.hash, item.Value.length);
                        gv.rvList[item.Key].state = ResState.USE_REMOTE;
                        gv.rvList[item.Key].needUpdate = true;
                        newResCount++;
                    }
                }
                gv.RemoteURL = rURL;

                Debug.Log(string.Format("New: {0}; Update: {1}; Group: {2}", newResCount, updateResCount, group));
                verLocal.Save();
                onFinished(null);
            };

            // 启动获取本地verions
            System.Action startLocal = () =>
            {
                // A failed local group load is only logged; with checkRemote true, the remote
                // group is still fetched.
                verLocal.InitGroup(group, (System.Exception error) =>
                {
                    if (error != null)
                    {
                        Debug.LogWarning(error);
                    }

                    if (!checkRemote)
                    {
                        onFinished(null);
                        return;
                    }

                    RemoteVersion.InitGroup(group, rURL, onInitRemote);
                });
            };

            // 获取本地versions
            if (verLocal == null)
            {
                verLocal = new LocalVersion();
                verLocal.BeginInit(startLocal);
            }
            else
            {
                startLocal();
            }
        } // updateGroup
        #endregion
    }
}
