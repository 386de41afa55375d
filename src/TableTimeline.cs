/*
 * Holds timeline rows read from the "timeline" JSON table, each an id and a list of
 * LevelTimelineItem entries, plus the three loaders MapTableManager calls. Each loader tries the
 * suffixed name first, then "timeline", and on failure logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableTimeline
{
    private const string TAB_FILE = "timeline";

    /// <summary>
    /// Timeline rows are found by this id through GetTimelineByID.
    /// </summary>
    public int id; //ID

    // 时间轴时间
    // customerType（顾客等级：1标准客 2VIP）
    // foods订单可能产生的食物
    public List<LevelTimelineItem> leveltimelineitems = new List<LevelTimelineItem>();


    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableTimeline> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // With suffix "_v2", "timeline_v2" is used when the bundle contains it, otherwise
        // "timeline".
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();
        TextAsset ta = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (ta == null)
        {
            // Logs the base name even when the suffixed name was the one attempted.
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableTimeline>(ta.text);
    }

    public static List<TableTimeline> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // filePath is a Resources-relative prefix that is concatenated, not combined as a path.
        var ta = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        if (ta == null)
        {
            fileName = GetInstanceFile();
            ta = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
            
            if (ta == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableTimeline>(ta.text);
    }

    public static List<TableTimeline> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableTimeline>(assets[fileName]);
    }
}
