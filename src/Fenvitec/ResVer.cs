/*
 * Describes one bundle file in a group and routes its loading by where the file lives. The state
 * flags pick the source: USE_LOCAL reads from streaming assets, USE_DOWNLOADED reads from the
 * cache kept by BundleUpdate, and otherwise Download fetches the file, checks it against the
 * stored hash, writes it to the cache and saves the group's list. ToString produces the line that
 * GroupVer.ReadLocal parses back. All I/O goes through BundleUpdate.Instance, keyed by the
 * group-relative path.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Fenvitec
{
    public class ResVer
    {
        public ResVer(string group, string name, string hash, int size)
        {
            this.name = name;
            this.hash = hash;
            this.size = size;
            this.group = group;
            // New entries start as installed copies until ReadLocal or Download changes the state.
            state = ResState.USE_LOCAL;
            // Both slash kinds are accepted: "ui\icons/a.bundle" gives ["ui","icons","a.bundle"]
            // and fileName "a.bundle".
            pathList = ResVer.GetPathList(name);
            fileName = pathList[pathList.Length - 1];
        }

        public ResState state;
        public bool needUpdate;

        public string group;
        public string name;
        public int size;
        public string hash;
        public string fileName;
        public string[] pathList;

        /// <summary>
        /// 相对路径
        /// </summary>
        private string ResPath
        {
            get
            {
                return Path.Combine(group, name);
            }
        }

        /// <summary>
        /// 唯一的名称
        /// </summary>
        private string ResTag
        {
            get
            {
                // Same value as ResPath; used as the tag that identifies this entry's load and
                // download tasks.
                return Path.Combine(group, name);
            }
        }

        /// <summary>
        /// true，本地增量的
        /// </summary>
        public bool IsLocal
        {
            get
            {
                // State is tested as bit flags. When more than one bit is set, the loaders below
                // check USE_LOCAL first, then USE_DOWNLOADED.
                return (state & ResState.USE_LOCAL) == ResState.USE_LOCAL;
            }
        }

        /// <summary>
        /// true，下载到Cache中的
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                return (state & ResState.USE_DOWNLOADED) == ResState.USE_DOWNLOADED;
            }
        }

        /// <summary>
        /// true，远端的
        /// </summary>
        public bool IsRemote
        {
            get
            {
                return (state & ResState.USE_REMOTE) == ResState.USE_REMOTE;
            }
        }

        /// <summary>
        /// 远端下载地址
        /// </summary>
        public string RemoteURL { get; set; }

        /// <summary>
        /// 得到路径数据包
        /// </summary>
        public static string[] GetPathList(string pathName)
        {
            pathName = pathName.Replace('\\', '/');
            string[] list = pathName.Split('/');
            return list;
        }

        public override string ToString()
        {
            // The fourth field adds 16 when needUpdate is set, so state 1 with an update pending
            // is written as 17. ReadLocal splits it back with % 16 and / 16, so state values must
            // stay below 16.
            return
                name + "|" +
                hash + "|" +
                size + "|" +
                (needUpdate ? (16 + (int)state) : (int)state);
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        public void Download(Action<ResVer, Exception> OnDown, Action<float> onProgress, bool updateVerInfo = true)
        {
            // Completion handler: verifies and caches the bytes, then reports to OnDown with this
            // entry and any error.
            Action<WWW, string> OnDownLoadFinish = (WWW, tag) =>
            {
                Exception err = null;
                if (string.IsNullOrEmpty(WWW.error))
                {
                    try
                    {
                        if (WWW.bytes != null && WWW.bytes.Length > 0)
                        {
                            string downloadedHash = Convert.ToBase64String(BundleUpdate.Instance.sha1.ComputeHash(WWW.bytes));
                            // An empty stored hash accepts any content. Otherwise the Base64
                            // digest of the received bytes must match exactly, or nothing is
                            // cached.
                            if (!string.IsNullOrEmpty(hash) && !string.Equals(hash, downloadedHash, StringComparison.Ordinal))
                            {
                                err = new Exception("Error: hash mismatch url = " + WWW.url);
                            }
                            else
                            {
                                BundleUpdate.Instance.SaveToCache(ResPath, WWW.bytes);
                                size = WWW.bytes.Length;
                                hash = downloadedHash;

                                // Assigning rather than OR-ing clears the other state bits, so
                                // later loads read from the cache.
                                state = ResState.USE_DOWNLOADED;
                                needUpdate = false;
                            }
                        }
                        else
                        {
                            err = new Exception("Error: size == 0 url = " + WWW.url);
                        }
                    }
                    catch (Exception ex)
                    {
                        err = ex;
                    }
                }
                else
                {
                    err = new Exception(WWW.error);
                }
                // Checked after every outcome: a size still at zero replaces any earlier result
                // with the size error.
                if (this.size == 0)
                {
                    err = new Exception("Error: size == 0 url = " + WWW.url);
                }
                // The group's list is saved only after a successful download, and only when
                // updateVerInfo asks for it.
                if (err == null && updateVerInfo)
                {
                    BundleUpdate.Instance.verLocal.SaveGroup(group);
                }
                if (OnDown != null)
                {
                    OnDown(this, err);
                }
            };
            // A set RemoteURL is used as the base address; otherwise the path is placed under
            // BundleUpdate.Instance.Version.
            if (RemoteURL != null && RemoteURL != string.Empty)
            {
                BundleUpdate.Instance.LoadFromRemoteEx(RemoteURL, ResPath, string.Empty, OnDownLoadFinish, onProgress);
            }
            else
            {
                BundleUpdate.Instance.LoadFromRemote(Path.Combine(BundleUpdate.Instance.Version, ResPath), string.Empty, OnDownLoadFinish, onProgress);
            }

            // Only the success path in the handler clears this flag, so a failed download keeps
            // the entry marked for update.
            needUpdate = true;
        }

        public void Cancel()
        {
            // The task to stop is chosen in the same state order as loading, using ResTag as the
            // key. With no state bit set it throws.
            if ((state & ResState.USE_LOCAL) == ResState.USE_LOCAL)
            {
                BundleUpdate.Instance.StopLoadTask(ResTag);
            }
            else if ((state & ResState.USE_DOWNLOADED) == ResState.USE_DOWNLOADED)
            {
                BundleUpdate.Instance.StopFrameTask(ResTag);
            }
            else if ((state & ResState.USE_REMOTE) == ResState.USE_REMOTE)
            {
                BundleUpdate.Instance.StopDownTask(ResTag);
            }
            else
            {
                throw new Exception("Can NOT cancel task, error : " + ResPath);
            }
        }

        public void BeginLoadAssetBundle(Action<AssetBundle, string> OnLoaded)
        {
            if ((state & ResState.USE_LOCAL) == ResState.USE_LOCAL)
            {
                BundleUpdate.Instance.LoadFromStreamingAssets(ResPath, ResTag, delegate (WWW WWW, string tag)
                {
                    try
                    {
                        // A null WWW still reaches the callback, with a null bundle. An exception
                        // is only logged, so OnLoaded may then never be called.
                        if (WWW == null)
                        {
                            OnLoaded(null, tag);
                        }
                        else
                        {
                            OnLoaded(WWW.assetBundle, tag);
                        }
                    }
                    catch (Exception err)
                    {
                        Debug.LogError("Load AssetBundle error : " + err.Message);
                    }
                });
            }
            else if ((state & ResState.USE_DOWNLOADED) == ResState.USE_DOWNLOADED)
            {
                BundleUpdate.Instance.LoadAssetBundleFromCache(ResPath, ResTag, OnLoaded);
            }
            else
            {
                // Neither local nor cached: download without progress reporting, then call again.
                // The second call takes the cache branch because Download set USE_DOWNLOADED.
                Download((resVer, err) =>
                {
                    if (err != null)
                    {
                        Debug.LogError(err.ToString());
                        Debug.LogError("Download error, path = " + resVer.fileName);
                        if (OnLoaded != null)
                        {
                            // On failure the second argument carries the error text instead of a
                            // tag.
                            OnLoaded(null, err.ToString());
                        }
                    }
                    else
                    {
                        resVer.BeginLoadAssetBundle(OnLoaded);
                    }
                }, null);
            }
        }
        
        public void BeginLoadBytes(Action<byte[], string> OnLoaded)
        {
            if ((state & ResState.USE_LOCAL) == ResState.USE_LOCAL)
            {
                BundleUpdate.Instance.LoadFromStreamingAssets(ResPath, ResTag, delegate (WWW WWW, string tag)
                {
                    OnLoaded(WWW.bytes, tag);
                });
            }
            else if ((state & ResState.USE_DOWNLOADED) == ResState.USE_DOWNLOADED)
            {
                BundleUpdate.Instance.LoadBytesFromCache(ResPath, ResTag, OnLoaded);
            }
            else
            {
                // Unlike BeginLoadAssetBundle, bytes, textures and strings have no download
                // fallback and throw when neither flag is set.
                throw new Exception("Can NOT load AssetBundle error : " + ResPath);
            }
        }

        public void BeginLoadTexture2D(Action<Texture2D, string> OnLoaded)
        {
            if ((state & ResState.USE_LOCAL) == ResState.USE_LOCAL)
            {
                BundleUpdate.Instance.LoadFromStreamingAssets(ResPath, ResTag, delegate (WWW WWW, string tag)
                {
                    // A request error yields a null texture rather than an exception.
                    if (!string.IsNullOrEmpty(WWW.error))
                    {
                        OnLoaded(null, tag);
                    }
                    else
                    {
                        Texture2D obj = WWW.texture;
                        OnLoaded(obj, tag);
                    }
                });
            }
            else if ((state & ResState.USE_DOWNLOADED) == ResState.USE_DOWNLOADED)
            {
                BundleUpdate.Instance.LoadTexture2DFromCache(ResPath, ResTag, OnLoaded);
            }
            else
            {
                throw new Exception("Can NOT load AssetBundle error : " + ResPath);
            }
        }

        public void BeginLoadString(Action<string, string> OnLoaded)
        {
            if ((state & ResState.USE_LOCAL) == ResState.USE_LOCAL)
            {
                BundleUpdate.Instance.LoadFromStreamingAssets(ResPath, ResTag, delegate (WWW WWW, string tag)
                {
                    string str = WWW.text;
                    // Drops a leading U+FEFF byte order mark left in the decoded text.
                    if (str.Length > 0 && str[0] == 0xFEFF)
                    {
                        str = str.Substring(1);
                    }
                    OnLoaded(str, tag);
                });
            }
            else if ((state & ResState.USE_DOWNLOADED) == ResState.USE_DOWNLOADED)
            {
                BundleUpdate.Instance.LoadStringFromCache(ResPath, ResTag, OnLoaded);
            }
            else
            {
                throw new Exception("Can NOT load AssetBundle error : " + ResPath);
            }
        }


    }
}
