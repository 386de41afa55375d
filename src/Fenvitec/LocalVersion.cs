/*
 * The version lists on the device. A list names its version, then its groups, one a line:
 *   Ver:1.0.0
 *   data_common
 * and each group has its GroupVer file ver/<group>.ver.txt. The installed lists sit in
 * StreamingAssets (ver/all.ver.txt and ver/<group>.ver.txt). Save keeps the lists in the cache
 * (vercache/cache.ver.txt and vercache/ver/<group>.ver.txt), and BeginInit reads them from there
 * while the cached version is not older than the installed one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Fenvitec
{
    public class LocalVersion
    {
        public Dictionary<string, GroupVer> groups = new Dictionary<string, GroupVer>();
        public Ver ver { get; set; }

        private bool m_FromCache;

        public LocalVersion()
        {
            ver = new Ver();
        }

        // Loads the list and every group it names, then calls onLoaded; a group that cannot be read
        // is only logged.
        public void BeginInit(Action onLoaded)
        {
            // BundleUpdate's queues run in BundleManager.Update, so that manager must be running.
            SingletonPersistent<BundleManager>.Instance.enabled = true;

            List<string> cached = new List<string>();
            string cachePath = Path.Combine(BundleUpdate.Instance.cacheUrl, Const.VerCacheFileName);
            Ver cacheVer = File.Exists(cachePath) ? ReadList(File.ReadAllText(cachePath), cached) : null;
            BundleUpdate.Instance.LoadFromStreamingAssets(Path.Combine(Const.VerDirectory, Const.VerFileName), string.Empty, (www, tag) =>
            {
                List<string> installed = new List<string>();
                Ver installedVer = new Ver();
                if (www != null && string.IsNullOrEmpty(www.error))
                {
                    installedVer = ReadList(www.text, installed);
                }
                else
                {
                    Debug.LogWarning("LocalVersion: no installed version list. " + (www != null ? www.error : string.Empty));
                }
                m_FromCache = cacheVer != null && cacheVer.Compare(installedVer) >= 0;
                ver = m_FromCache ? cacheVer : installedVer;
                InitGroups(m_FromCache ? cached : installed, 0, onLoaded);
            });
        }

        public void InitGroup(string group, Action<Exception> onDone)
        {
            if (groups.ContainsKey(group))
            {
                onDone(null);
                return;
            }
            string path = Path.Combine(Const.VerDirectory, group + Const.VerExtension);
            string cachePath = Path.Combine(BundleUpdate.Instance.cacheUrl, path);
            GroupVer gv = new GroupVer(group, string.Empty, 0);
            if (m_FromCache && gv.ReadLocal(cachePath))
            {
                groups[group] = gv;
                onDone(null);
                return;
            }
            BundleUpdate.Instance.LoadFromStreamingAssets(path, string.Empty, (www, tag) =>
            {
                Exception err = null;
                if (www == null || !string.IsNullOrEmpty(www.error))
                {
                    err = new Exception("Error: version list NOT found, group = " + group);
                }
                else
                {
                    // GroupVer reads files only, so the installed list is copied into the cache first.
                    BundleUpdate.Instance.SaveToCache(path, www.bytes);
                    gv = new GroupVer(group, string.Empty, 0);
                    if (gv.ReadLocal(cachePath))
                    {
                        groups[group] = gv;
                    }
                    else
                    {
                        err = new Exception("Error: invalid version list, group = " + group);
                    }
                }
                onDone(err);
            });
        }

        public void Save()
        {
            StringBuilder list = new StringBuilder("Ver:" + ver + "\n");
            foreach (string group in groups.Keys)
            {
                list.Append(group).Append('\n');
                SaveGroup(group);
            }
            BundleUpdate.Instance.SaveToCache(Const.VerCacheFileName, Encoding.UTF8.GetBytes(list.ToString()));
            m_FromCache = true;
        }

        public void SaveGroup(string group)
        {
            string path = Path.Combine(BundleUpdate.Instance.cacheUrl, Const.VerDirectory, group + Const.VerExtension);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            groups[group].SaveLocal(path);
        }

        // Reads a list: returns its version and adds its group names to names.
        internal static Ver ReadList(string text, List<string> names)
        {
            Ver listVer = new Ver();
            foreach (string line in text.Trim('\uFEFF').Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string item = line.Trim();
                if (item.StartsWith("Ver:", StringComparison.OrdinalIgnoreCase))
                {
                    listVer = new Ver(item.Substring(4).Split('|')[0]);
                }
                else if (item.Length > 0)
                {
                    names.Add(item.Split('|')[0]);
                }
            }
            return listVer;
        }

        private void InitGroups(List<string> names, int index, Action onLoaded)
        {
            if (index >= names.Count)
            {
                onLoaded();
                return;
            }
            InitGroup(names[index], (err) =>
            {
                if (err != null)
                {
                    Debug.LogWarning(err.Message);
                }
                InitGroups(names, index + 1, onLoaded);
            });
        }
    }
}
