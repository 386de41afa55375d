/*
 * The version lists on the resource server. Under the root remoteUrl, ver/all.ver.txt names the
 * current version V and its groups (the format of LocalVersion's lists). The group lists of V sit at
 * V/ver/<group>.ver.txt and their files at V/<group>/<name>, where ResVer downloads them. A group
 * list is a GroupVer file: a "Ver:a.b.c|FileCount:N" line, then a "name|hash|size|mark" line for
 * each file (mark is not read here). A group's hash is the Base64 SHA1 of its list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Fenvitec
{
    public class RemoteVersion
    {
        public class FileEntry
        {
            public string hash;
            public int length;
        }

        public class Group
        {
            public Ver ver = new Ver();
            public string hash;
            public int fileCount;
            public Dictionary<string, FileEntry> files = new Dictionary<string, FileEntry>();
        }

        public Ver ver = new Ver();
        public Dictionary<string, Group> groups = new Dictionary<string, Group>();

        // Fetches the list under BundleUpdate's remoteUrl and the lists of the groups asked for that
        // it names. With no group asked for there is nothing to compare, and the local version stands.
        public void BeginInit(Action<RemoteVersion, Exception> onInit, IEnumerable<string> groupNames, Ver localVer)
        {
            List<string> wanted = new List<string>(groupNames);
            if (wanted.Count == 0)
            {
                ver = localVer;
                onInit(this, null);
                return;
            }
            string root = BundleUpdate.Instance.remoteUrl;
            Load(root, Path.Combine(Const.VerDirectory, Const.VerFileName), (text, err) =>
            {
                if (err != null)
                {
                    onInit(this, err);
                    return;
                }
                List<string> names = new List<string>();
                ver = LocalVersion.ReadList(text, names);
                // A list older than the local one is not merged, so its groups are not fetched.
                if (localVer != null && localVer.Compare(ver) > 0)
                {
                    onInit(this, null);
                    return;
                }
                wanted.RemoveAll(g => !names.Contains(g));
                InitGroups(Path.Combine(root, ver.ToString()), wanted, 0, onInit);
            });
        }

        // Fetches the list of one group from remoteUrl/ver/<group>.ver.txt.
        public static void InitGroup(string group, string remoteUrl, Action<Group, Exception> onDone)
        {
            Load(remoteUrl, Path.Combine(Const.VerDirectory, group + Const.VerExtension), (text, err) =>
            {
                Group result = null;
                if (err == null)
                {
                    try
                    {
                        result = Parse(text);
                    }
                    catch (Exception e)
                    {
                        err = e;
                    }
                }
                onDone(result, err);
            });
        }

        private void InitGroups(string root, List<string> names, int index, Action<RemoteVersion, Exception> onInit)
        {
            if (index >= names.Count)
            {
                onInit(this, null);
                return;
            }
            InitGroup(names[index], root, (group, err) =>
            {
                if (err != null)
                {
                    onInit(this, err);
                    return;
                }
                groups[names[index]] = group;
                InitGroups(root, names, index + 1, onInit);
            });
        }

        private static Group Parse(string text)
        {
            Group group = new Group();
            group.hash = Convert.ToBase64String(BundleUpdate.Instance.sha1.ComputeHash(Encoding.UTF8.GetBytes(text)));
            foreach (string line in text.Trim('\uFEFF').Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] items = line.Trim().Split('|');
                if (items[0].StartsWith("Ver:", StringComparison.OrdinalIgnoreCase))
                {
                    group.ver = new Ver(items[0].Substring(4));
                    group.fileCount = items.Length > 1 ? int.Parse(items[1].Replace("FileCount:", string.Empty)) : 0;
                }
                else if (items.Length >= 3)
                {
                    group.files[items[0]] = new FileEntry() { hash = items[1], length = int.Parse(items[2]) };
                }
            }
            return group;
        }

        private static void Load(string root, string path, Action<string, Exception> onDone)
        {
            BundleUpdate.Instance.LoadFromRemoteEx(root, path, string.Empty, (www, tag) =>
            {
                if (www == null || !string.IsNullOrEmpty(www.error))
                {
                    onDone(null, new Exception("Error: version list NOT loaded, url = " + Path.Combine(root, path) + (www != null ? ", " + www.error : string.Empty)));
                }
                else
                {
                    onDone(www.text, null);
                }
            }, null);
        }
    }
}
