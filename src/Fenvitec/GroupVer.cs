/*
 * Holds one bundle group's version record: a Ver value, a file count and a map from bundle name to
 * ResVer entry. SaveLocal writes it as UTF-8 text, with a header line followed by one
 * pipe-separated line per entry, and ReadLocal parses that same text back, so the two formats must
 * change together. Combine fills in entries missing from another record. The RemoteURL setter
 * pushes one download address into every current entry, and IsCache reports whether every entry
 * has been downloaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Fenvitec
{
    public class GroupVer
    {
        public GroupVer(string group, string hash, int fileCount)
        {
            Group = group;
            GroupHash = hash;
            FileCount = fileCount;
        }

        public string Group { get; set; }
        public string GroupHash { get; set; }
        public int FileCount { get; set; }

        ///////////////////////////////////////////////////////////////
        // 实体数据
        ///////////////////////////////////////////////////////////////
        public Ver ver = new Ver();
        /// <summary>
        /// Keyed by the bundle's relative name; in ReadLocal a later line with the same name
        /// replaces an earlier one.
        /// </summary>
        public Dictionary<string, ResVer> rvList = new Dictionary<string, ResVer>();

        /// <summary>
        /// 设置资源下载地址
        /// </summary>
        public string RemoteURL
        {
            set
            {
                // Only entries present now receive the address; entries added later keep their
                // own.
                foreach (ResVer rv in rvList.Values)
                {
                    rv.RemoteURL = value;
                }
            }
        }

        /// <summary>
        /// 将数据存档为本地配置文件
        /// </summary>
        public void SaveLocal(string filename)
        {
            // Header line: for example, Ver text "1.2" and 30 files give "Ver:1.2|FileCount:30".
            // Each entry then adds one line of ResVer.ToString output.
            string line = "Ver:" + ver.ToString() + "|FileCount:" + FileCount + "\n";
            foreach (KeyValuePair<string, ResVer> item in rvList)
            {
                line += item.Value.ToString() + "\n";
            }
            // File.Create truncates any existing file, so the whole list is rewritten on every
            // save.
            using (FileStream fs = File.Create(filename))
            {
                byte[] info = Encoding.UTF8.GetBytes(line);
                fs.Write(info, 0, info.Length);
            }
        }

        /// <summary>
        /// 将数据从本地配置文件中读出
        /// </summary>
        public bool ReadLocal(string fileName)
        {
            try
            {
                string text = null;
                using (FileStream fs = File.OpenRead(fileName))
                {
                    byte[] buff = new byte[fs.Length];
                    fs.Read(buff, 0, buff.Length);
                    text = Encoding.UTF8.GetString(buff, 0, buff.Length);
                }
                // Splitting on both \n and \r with empty entries removed also accepts CRLF files
                // and blank lines.
                string[] lines = text.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
                if (lines.Length == 0)
                {
                    return false;
                }
                foreach (string line in lines)
                {
                    // 版本声明
                    if (line.IndexOf("Ver:", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // For "Ver:1.2|FileCount:30" the split gives ["1.2", "30"], so Ver is
                        // built from "1.2" and the count is parsed from "30".
                        string[] sps = line.Split(new string[] { "Ver:", "|FileCount:" }, StringSplitOptions.RemoveEmptyEntries);
                        ver = new Ver(sps[0]);
                        FileCount = int.Parse(sps.Length > 1 ? sps[1] : sps[0]);
                    }
                    // 更新文件数量
                    else if (line.IndexOf("FileCount:", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        string fileCount = line.Replace("FileCount:", string.Empty);
                        FileCount = int.Parse(fileCount);
                    }
                    // 资源清单
                    else
                    {
                        string[] strs = line.Split('|');
                        // Lines with fewer than four fields are skipped. rvList is not cleared
                        // first, so entries already in the map stay.
                        if (strs.Length >= 4)
                        {
                            rvList[strs[0]] = new ResVer(Group, strs[0], strs[1], int.Parse(strs[2]));
                            // The fourth field packs two values: the remainder by 16 is the
                            // ResState, and any multiple of 16 marks needUpdate. For example, 18
                            // gives state 2 with needUpdate true, mirroring ResVer.ToString.
                            int mark = int.Parse(strs[3]);
                            rvList[strs[0]].state = (ResState)(mark % 16);
                            int need = mark / 16;
                            rvList[strs[0]].needUpdate = need > 0;
                        }
                    }
                }
                // An unreadable file, a parse failure or a list with no entries all report false.
                if (rvList.Count == 0)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 合并另一个Ver，已存在的名称以本Ver为准
        /// </summary>
        public void Combine(GroupVer old)
        {
            if (old == null || old.rvList == null)
            {
                return;
            }
            // Existing keys win. Missing entries are added as the same ResVer objects, so both
            // records then share them.
            foreach (KeyValuePair<string, ResVer> item in old.rvList)
            {
                if (!rvList.ContainsKey(item.Key))
                {
                    rvList.Add(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// true，所有资产都已经缓存
        /// </summary>
        /// <value><c>true</c> if is cache; otherwise, <c>false</c>.</value>
        public bool IsCache
        {
            get
            {
                if (rvList == null)
                {
                    return false;
                }
                // An empty map counts as fully cached.
                foreach (KeyValuePair<string, ResVer> item in rvList)
                {
                    if (!item.Value.IsDownloaded)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
