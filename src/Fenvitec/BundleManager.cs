/*
 * Keeps a cache of loaded Unity AssetBundles keyed by group and normalized bundle name. Missing
 * bundles are loaded through the ResVer entries of BundleUpdate.Instance.verLocal, and assets,
 * sprites or whole-bundle contents are then pulled out of them for callers. Each public Load
 * method bumps a shared loading counter and delegates to the private LoadAsync for the bundle
 * itself. On success it hands the pooled bundle to one of the LoadFromAssetBundle overloads, some
 * run as coroutines on this component and some synchronously, before calling the caller's
 * callback. A per-key hit count, raised by cache lookups and lowered by _GC and ReduceHit, decides
 * when _GC unloads a bundle whose key OptimizationManager.Instance.IsGroupGC accepts.
 */
namespace Fenvitec
{
    using UnityEngine;
    using System;
    using System.IO;
    using System.Collections;
    using System.Collections.Generic;
    using Object = UnityEngine.Object;
    using Dormezo.Core;

    /// <summary>
    /// Runs as a component: the coroutine loaders need it active, and Clean destroys whatever
    /// GameObjects are parented under it.
    /// </summary>
    public class BundleManager : SingletonPersistent<BundleManager>
    {
        /// <summary>
        /// Floor for the hit count in _GC: a key is unloaded once its count drops below -1, that
        /// is, when it reaches -2.
        /// </summary>
        private const int cycleMin = -1;
        /// <summary>
        /// Ceiling for the hit count: Hit never raises a count above 2. A bundle at the ceiling is
        /// unloaded on the fourth _GC pass with no hits in between (2, 1, 0, -1, then -2).
        /// </summary>
        private const int cycleMax = 2;

        /// <summary>
        /// 用于统计正在加载的个数
        /// </summary>
        private int countLoading;

        /// <summary>
        /// Loaded bundles by GetKey key. Each key holds at most one bundle, and Add unloads the
        /// previous one when replacing it.
        /// </summary>
        private Dictionary<string, AssetBundle> pool = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Returns the live dictionary itself, so changes made through it bypass Add, Remove and
        /// the hit counts.
        /// </summary>
        public Dictionary<string, AssetBundle> Pool { get { return pool; } }

        /// <summary>
        /// Hit counts per key, kept apart from pool: entries survive Remove, Clean and _GC
        /// unloading, and are only dropped by ClearHits.
        /// </summary>
        private Dictionary<string, int> poolHits = new Dictionary<string, int>();


        protected override void Awake()
        {
            // Calls the base Awake, which this override would otherwise skip.
            base.Awake();
        }

        void Start()
        {

        }
    
        private void Update()
        {
            // Drives BundleUpdate.Instance from this component's Update, so that work only
            // advances once per frame while this object is active and enabled.
            BundleUpdate.Instance.Update();
        }

        /// <summary>
        /// Normalizes bundleName in place by appending .bdl when it is missing and lowercasing,
        /// then prefixes the group as a path. Because the name is passed by ref, callers use the
        /// normalized name for ResVer lookups too. Example: "Hero" in group "chars" becomes
        /// "hero.bdl", with key chars/hero.bdl using the platform's Path.Combine separator.
        /// </summary>
        private string GetKey(ref string bundleName, string group)
        {
            if (!bundleName.EndsWith(".bdl", StringComparison.Ordinal))
                bundleName += ".bdl";

            bundleName = bundleName.ToLower();
            string key = Path.Combine(group, bundleName);

            return key;
        }

        /// <summary>
        /// Synchronous cache lookup only: returns the pooled bundle and counts a hit, or returns
        /// null without loading anything when the key is not pooled.
        /// </summary>
        public AssetBundle GetAssetBundleCache(string bundleName, string group)
        {
            string key = this.GetKey(ref bundleName, group);
            if (pool.ContainsKey(key))
            {
                Hit(key);

                return pool[key];
            }

            return null;
        }

        public void Clean(bool unloadAllLoadedObjects = true)
        {
            // Stopping coroutines first means pending asset extractions started by the loaders
            // never call back, so their callers get no result.
            this.StopAllCoroutines();
            countLoading = 0;


            // Destroys every GameObject parented under this manager.
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            // Each bundle is unloaded with the caller's flag, where true also destroys objects
            // already loaded from it. Hit counts in poolHits are left as they are.
            foreach (AssetBundle bundle in pool.Values)
            {
                if (bundle != null)
                {
                    bundle.Unload(unloadAllLoadedObjects);
                }
            }

            pool.Clear();
            // Once the bundles are released, frees assets no longer referenced and forces a
            // managed garbage collection.
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// Asks the bundle's ResVer to cancel unless the bundle is already pooled. Nothing happens
        /// when the version data, group or bundle entry is missing, and the lookup uses the
        /// GetKey-normalized name.
        /// </summary>
        private void Cancel(string bundleName, string group)
        {
            string key = this.GetKey(ref bundleName, group);
            if (pool.ContainsKey(key))
                return;

            ResVer rv;
            if (BundleUpdate.Instance.verLocal != null && BundleUpdate.Instance.verLocal.groups.ContainsKey(group))
            if (BundleUpdate.Instance.verLocal.groups[group].rvList.TryGetValue(bundleName, out rv))
            {
                rv.Cancel();
            }
        }

        /// <summary>
        /// Resets the loading counter to zero, stops BundleUpdate tasks and resets DownloadManager.
        /// Coroutines already extracting assets keep running unless stopAllCoroutines is true.
        /// </summary>
        public void CancelAll(bool stopAllCoroutines = false)
        {
            countLoading = 0;
            BundleUpdate.Instance.StopAllTasks();

            if (stopAllCoroutines) this.StopAllCoroutines();

            DownloadManager.Instance.Reset();
        }

        /// <summary>
        /// Loads an object from Resources, instantiates it and returns its T component, or the
        /// instance itself cast to T when it is not a GameObject. The result is reset to local
        /// origin and unit scale. Returns null when nothing exists at path or no T is found.
        /// </summary>
        public T LoadInResource<T>(string path) where T : Component
        {
            Object res = Resources.Load(path);
            if (res == null)
            {
                return null;
            }

            Object obj = Instantiate(res);
            T t = obj is GameObject ? ((GameObject)obj).GetComponent<T>() : obj as T;
            if (t != null)
            {
                t.transform.localPosition = Vector3.zero;
                t.transform.localScale = Vector3.one;
            }

            return t;
        }

        public void LoadBundleAsync(string bundleName, string group, Action<AssetBundle> OnFinished)
        {
            // Counting scheme shared by every public loader: the wrapper adds one here and removes
            // it in its own callback, while the private LoadAsync adds and removes its own one. A
            // pending load therefore counts as two until the bundle is ready, and one while assets
            // are extracted.
            countLoading++;

            LoadAsync(bundleName, group, (ret, key) =>
            {
                if (ret)
                {
                    countLoading--;
                    // Hands back the bundle straight from the pool; no asset is loaded here.
                    OnFinished(pool[key]);
                }
                else
                {
                    countLoading--;
                    OnFinished(null);
                }
            });
        }

        public void LoadSceneAsync(string bundleName, string group, Action<bool> OnFinished)
        {
            countLoading++;

            LoadAsync(bundleName, group, (ret, key) =>
            {
                if (ret)
                {
                    // The Action<bool> coroutine overload is chosen because the lambda body passes
                    // its argument to an Action<bool>. It reports true once loading all assets of
                    // the bundle has finished.
                    StartCoroutine(LoadFromAssetBundle(pool[key], (success) =>
                    {
                        countLoading--;
                        if (OnFinished != null)
                            OnFinished(success);
                    }));
                }
                else
                {
                    countLoading--;
                    OnFinished(false);
                }
            });
        }

        /// <summary>
        /// Loads one named asset of type T in a coroutine once the bundle is ready. The callback
        /// gets null when either the bundle or the asset can't be loaded.
        /// </summary>
        public void LoadAsync<T>(string resName, string bundleName, string group, Action<T> OnFinished = null) where T : Object
        {
            countLoading++;

            LoadAsync(bundleName, group, (ret, key) => {
                if (ret)
                {
                    StartCoroutine(LoadFromAssetBundle<T>(resName, pool[key], (obj) =>
                    {
                        countLoading--;
                        if (OnFinished != null)
                            OnFinished(obj);
                    }));
                }
                else
                {
                    countLoading--;
                    if (OnFinished != null)
                        OnFinished(null);
                }
            });
        }

        /// <summary>
        /// Once the bundle is ready, sprites are looked up by name synchronously, so the callback
        /// runs inside the bundle callback without a coroutine.
        /// </summary>
        public void LoadSpritesAsync(string bundleName, string group, IEnumerable<string> spriteNames, Action<Sprite[]> OnFinished = null)
        {
            countLoading++;

            LoadAsync(bundleName, group, (ret, key) => {
                if (ret)
                {
                    LoadFromAssetBundle(pool[key], spriteNames, (obj) => {
                        countLoading--;
                        if (OnFinished != null)
                            OnFinished(obj);
                    });
                }
                else
                {
                    countLoading--;
                    if (OnFinished != null)
                        OnFinished(null);
                }
            });
        }

        /// <summary>
        /// Same as LoadSpritesAsync for a single name; the sprite is null when the bundle has none
        /// by that name.
        /// </summary>
        public void LoadSpriteAsync(string bundleName, string group, string spriteName, Action<Sprite> OnFinished = null)
        {
            countLoading++;

            LoadAsync(bundleName, group, (ret, key) =>
            {
                if (ret)
                {
                    LoadFromAssetBundle(pool[key], spriteName, (obj) =>
                    {
                        countLoading--;
                        if (OnFinished != null)
                            OnFinished(obj);
                    });
                }
                else
                {
                    countLoading--;
                    if (OnFinished != null)
                        OnFinished(null);
                }
            });
        }

        public void LoadAllSpritesAsync(string bundleName, string group, Action<Sprite[]> OnFinished = null)
        {
            countLoading++;

            LoadAsync(bundleName, group, (ret, key) => {
                if (ret)
                {
                    // The explicit Sprite[] parameter type picks the synchronous T[] overload
                    // rather than the dictionary coroutine, so all sprites are loaded in one
                    // blocking call.
                    LoadFromAssetBundle<Sprite>(pool[key], (Sprite[] obj) => {
                        countLoading--;
                        if (OnFinished != null)
                            OnFinished(obj);
                    });
                }
                else
                {
                    countLoading--;
                    if (OnFinished != null)
                        OnFinished(null);
                }
            });
        }

        public void LoadAllAsync(string bundleName, string group, Action<Object[]> OnFinished = null)
        {
            countLoading++;

            LoadAsync(bundleName, group, (ret, key) => {
                if (ret)
                {
                    // Typed as Object[] to pick the coroutine that waits one frame and then loads
                    // every asset regardless of type.
                    StartCoroutine(LoadFromAssetBundle(pool[key], (Object[] obj)=> {
                        countLoading--;
                        if (OnFinished != null)
                            OnFinished(obj);
                    }));
                }
                else
                {
                    countLoading--;
                    if (OnFinished != null)
                        OnFinished(null);
                }
            });
        }

        public void LoadAllAsync<T>(string bundleName, string group, Action<Dictionary<string, T>> OnFinished = null) where T : Object
        {
            countLoading++;

            LoadAsync(bundleName, group, (ret, key) => {
                if (ret)
                {
                    // Typed as Dictionary<string, T> to pick the coroutine that loads all assets
                    // of type T keyed by asset name.
                    StartCoroutine(LoadFromAssetBundle<T>(pool[key], (Dictionary<string, T> obj) => {
                        countLoading--;
                        if (OnFinished != null)
                            OnFinished(obj);
                    }));
                }
                else
                {
                    countLoading--;
                    if (OnFinished != null)
                        OnFinished(null);
                }
            });
        }

        /// <summary>
        /// Resolves a bundle to a pooled key and reports either (true, key) or (false, null).
        /// Otherwise the ResVer for the group and normalized name loads the bundle, and its
        /// callback pools it. A missing version entry fails at once with an error log.
        /// </summary>
        private void LoadAsync(string bundleName, string group, Action<bool, string> OnFinished)
        {
            countLoading++;

            string key = this.GetKey(ref bundleName, group);

            // Cache hits call back before this method returns, so callers' callbacks can run
            // synchronously.
            if (pool.ContainsKey(key))
            {
                countLoading--;
                Hit(key);
                if (OnFinished != null)
                    OnFinished(true, key);
                return;
            }

            ResVer rv;
            if (BundleUpdate.Instance.verLocal != null && BundleUpdate.Instance.verLocal.groups.ContainsKey(group)
                && BundleUpdate.Instance.verLocal.groups[group].rvList.TryGetValue(bundleName, out rv))
            {
                rv.BeginLoadAssetBundle((bundle, tag) =>
                {
                    // The counter drops on every outcome, matching the increment at the top.
                    countLoading--;
                    if (bundle != null)
                    {
                        Hit(key);
                        // Add unloads and replaces any bundle pooled under this key in the
                        // meantime.
                        Add(key, bundle);
                        if (OnFinished != null)
                            OnFinished(true, key);
                    }
                    else
                    {
                        // A null bundle still counts as success when the key is already pooled,
                        // for example by another request for the same bundle that finished first.
                        if (pool.ContainsKey(key))
                        {
                            Hit(key);
                            if (OnFinished != null)
                                OnFinished(true, key);
                        }
                        else
                        {
                            Debug.LogError(string.Format("LoadInAssetBundle error: Can NOT be found - {0}", key));
                            if (OnFinished != null)
                                OnFinished(false, null);
                        }
                    }
                });
            }
            else
            {
                countLoading--;
                Debug.LogError(string.Format("Resource NOT found err. bundleName = {0}, group = {1}", bundleName, group));
                if (OnFinished != null)
                    OnFinished(false, null);
            }
        }

        /// <summary>
        /// Loads all assets of type T asynchronously and maps each by its name. When two assets
        /// share a name the later one wins, and null entries are skipped. The callback gets null,
        /// not an empty dictionary, when bundle is null.
        /// </summary>
        private IEnumerator LoadFromAssetBundle<T>(AssetBundle bundle, Action<Dictionary<string, T>> OnFinished = null) where T : Object
        {
            Dictionary<string, T> res = null;

            if (bundle == null)
            {
                Debug.LogError("LoadFromAssetBundle error: null, bundle = null");
            }
            else
            {
                AssetBundleRequest req = bundle.LoadAllAssetsAsync(typeof(T));
                yield return req;

                Object[] objs = req.allAssets;

                res = new Dictionary<string, T>();

                for (int i = 0; i < objs.Length; i++)
                {
                    if (objs[i] == null)
                        continue;

                    string key = objs[i].name;
                    res[key] = objs[i] as T;
                }
            }

            if (OnFinished != null)
            {
                OnFinished(res);
            }
        }

        /// <summary>
        /// Loads every asset of the bundle after waiting one frame. The callback gets null when
        /// either the bundle or the request is null.
        /// </summary>
        private IEnumerator LoadFromAssetBundle(AssetBundle bundle, Action<Object[]> OnFinished = null)
        {
            Object[] objs = null;

            if (bundle == null)
            {
                Debug.LogError("LoadFromAssetBundle error: null, bundle = null");
            }
            else
            {
                yield return null;

                AssetBundleRequest request = bundle.LoadAllAssetsAsync();
                yield return request;

                if (request == null)
                {
                    Debug.LogError(string.Format("LoadFromAssetBundle error: request is null, bundle = {0};", bundle.name));
                }
                else
                {
                    objs = request.allAssets;
                }
            }

            if (OnFinished != null)
            {
                OnFinished(objs);
            }
        }

        private void LoadFromAssetBundle(AssetBundle bundle, IEnumerable<string> spriteNames, Action<Sprite[]> OnFinished = null)
        {
            List<Sprite> lst = new List<Sprite>();

            if (bundle == null)
            {
                Debug.LogError("LoadFromAssetBundle error: null, bundle = null");
            }
            else
            {
                //load certain sprite
                foreach (string name in spriteNames)
                {
                    // LoadAsset runs synchronously per name, and a missing name adds null, so
                    // index i of the result always matches the i-th name. A null bundle yields an
                    // empty array instead of null.
                    lst.Add(bundle.LoadAsset(name, typeof(Sprite)) as Sprite);
                }
            }

            if (OnFinished != null)
            {
                OnFinished(lst.ToArray());
            }
        }

        /// <summary>
        /// Synchronous single lookup; the result is null when the bundle is null or holds no sprite
        /// by that name.
        /// </summary>
        private void LoadFromAssetBundle(AssetBundle bundle, string spriteName, Action<Sprite> OnFinished = null)
        {
            Sprite spr = null;

            if (bundle == null)
            {
                Debug.LogError("LoadFromAssetBundle error: null, bundle = null");
            }
            else
            {
                spr = bundle.LoadAsset(spriteName, typeof(Sprite)) as Sprite;
            }

            if (OnFinished != null)
            {
                OnFinished(spr);
            }
        }

        /// <summary>
        /// Synchronous counterpart of the dictionary overload: returns every asset of type T as an
        /// array, or null when bundle is null.
        /// </summary>
        private void LoadFromAssetBundle<T>(AssetBundle bundle, Action<T[]> OnFinished) where T : Object
        {
            T[] objs = null;

            if (bundle == null)
            {
                Debug.LogError("LoadFromAssetBundle error: null, bundle = null");
            }
            else
            {
                objs = bundle.LoadAllAssets<T>();
            }

            if (OnFinished != null)
            {
                OnFinished(objs);
            }
        }

        /// <summary>
        /// Loads all assets only to wait for completion. The loaded objects are not passed on; only
        /// success is reported, and it is true when the request finished.
        /// </summary>
        private IEnumerator LoadFromAssetBundle(AssetBundle bundle, Action<bool> OnFinished)
        {
            bool ret = false;
            if (bundle == null)
            {
                Debug.LogError("LoadFromAssetBundle error: null, bundle = null");
            }
            else
            {
                AssetBundleRequest request = bundle.LoadAllAssetsAsync();
                yield return request;

                if (request == null)
                {
                    Debug.LogError(string.Format("LoadFromAssetBundle error: request is null, bundle = {0};", bundle.name));
                }
                else
                {
                    ret = true;
                }
            }

            if (OnFinished != null)
            {
                OnFinished(ret);
            }
        }

        /// <summary>
        /// Loads one asset by name and type. A missing asset gives null and an error log.
        /// </summary>
        private IEnumerator LoadFromAssetBundle<T>(string resName, AssetBundle bundle, Action<T> OnFinished = null) where T : Object
        {
            T res = null;
            if (bundle == null)
            {
                Debug.LogError("LoadFromAssetBundle error: bundle is null, resName = " + resName);
            }
            else
            {
                AssetBundleRequest request = bundle.LoadAssetAsync(resName, typeof(T));
                yield return request;

                if (request == null || request.asset == null)
                {
                    Debug.LogError("LoadFromAssetBundle error: request is null, resName = " + resName);
                }
                else
                {
                    res = request.asset as T;
                }
            }

            if (OnFinished != null)
            {
                OnFinished(res);
            }
        }

        /// <summary>
        /// Keeps at most one bundle per key. A replaced bundle is unloaded with false, so objects
        /// already loaded from it stay alive.
        /// </summary>
        private void Add(string key, AssetBundle bundle)
        {
            if (pool.ContainsKey(key))
            {
                //iOS silicon assets不同, 舊資料需清除.
                //https://forum.unity.com/threads/ios-m1-simulator-is-loading-the-wrong-asset-bundle.1146076/#post-7466756
                pool[key].Unload(false);
                pool[key] = bundle;
            }
            else
            {
                pool.Add(key, bundle);
            }
        }

        /// <summary>
        /// Unloads and forgets a pooled key. Unknown keys are ignored, and the hit count is left in
        /// place.
        /// </summary>
        private void Remove(string key, bool unloadAllLoadedObjects)
        {
            if (pool.ContainsKey(key))
            {
                AssetBundle bundle = pool[key];
                if (bundle != null)
                {
                    bundle.Unload(unloadAllLoadedObjects);
                }
                else
                {
                    // A null entry is still removed below, so it cannot linger in the pool.
                    Debug.LogWarning("AssetBundle.Unload failed, bundle is null. key = " + key);
                }

                pool.Remove(key);
            }
        }

        /// <summary>
        /// Public form taking a bundle name and group, normalized through GetKey before removal.
        /// </summary>
        public void Remove(string bundleName, string group, bool unloadAllLoadedObjects)
        {
            string key = this.GetKey(ref bundleName, group);

            this.Remove(key, unloadAllLoadedObjects);
        }

        /// <summary>
        /// Removes every bundle the local version data lists for the group; names that are not
        /// pooled are skipped by Remove. Returns quietly when the version data, group or list is
        /// missing.
        /// </summary>
        public void RemoveAll(string group, bool unloadAllLoadedObjects)
        {
            LocalVersion verLocal = BundleUpdate.Instance.verLocal;
            if (verLocal == null)
                return;

            if (!verLocal.groups.ContainsKey(group))
                return;

            GroupVer gv = verLocal.groups[group];
            if (gv == null || gv.rvList == null)
                return;

            foreach (string key in gv.rvList.Keys)
            {
                this.Remove(key, group, unloadAllLoadedObjects);
            }
        }

        public void _GC()
        {
            // Copies the keys first because Remove changes pool during the loop.
            List<string> keys = new List<string>(pool.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                // Only keys that IsGroupGC accepts are aged, and the full key, group included, is
                // what gets passed.
                if (!OptimizationManager.Instance.IsGroupGC(keys[i]))
                {
                    continue;
                }

                string key = keys[i];
                if (!poolHits.ContainsKey(key))
                {
                    // A key with no hit record starts at 1 instead of being aged this pass. After
                    // ClearHits, a pooled key therefore needs four more passes to be unloaded (1,
                    // 0, -1, -2).
                    poolHits.Add(key, 1);
                }
                else
                {
                    poolHits[key] -= 1;

                    // Unloads with false, keeping loaded objects, and resets the count to 0 so
                    // that a later reload through Hit starts again at 1.
                    if (poolHits[key] < cycleMin)
                    {
                        Debug.Log("_GC: remove key = " + key);
                        this.Remove(key, false);
                        poolHits[key] = 0;
                    }
                }
            }

            keys.Clear();
            keys = null;
        }

        /// <summary>
        /// 返回正在加载的个数
        /// </summary>
        public int CountLoading
        {
            // Includes both counting layers described at LoadBundleAsync. It reads 0 when no
            // wrapper or bundle load is pending, and also right after Clean or CancelAll reset it.
            get { return countLoading; }
        }

        /// <summary>
        /// Raises an existing count by one and keeps it within 1 to cycleMax, so a count aged below
        /// 1 jumps back to 1; times only sets the starting value of a new key. Example: -1 becomes
        /// 1, and 2 stays 2.
        /// </summary>
        private void Hit(string key, int times = 1)
        {
            if (poolHits.ContainsKey(key))
            {
                poolHits[key]++;
                if (poolHits[key] > cycleMax)
                {
                    poolHits[key] = cycleMax;
                }
                else if (poolHits[key] < 1)
                {
                    poolHits[key] = 1;
                }
            }
            else
            {
                poolHits.Add(key, times);
            }
        }

        /// <summary>
        /// Lowers the count by one with no floor and without checking the pool, so later _GC passes
        /// reach the unload threshold sooner. From 1, two passes unload it (0, then -1, then -2).
        /// </summary>
        public void ReduceHit(string bundleName, string group)
        {
            string key = this.GetKey(ref bundleName, group);

            if (poolHits.ContainsKey(key))
            {
                poolHits[key] = poolHits[key] - 1;
            }
        }

        /// <summary>
        /// Forgets all counts, pooled or not; _GC then restarts each eligible key at 1.
        /// </summary>
        public void ClearHits()
        {
            poolHits.Clear();
        }
    }
}
