/*
 * Defines the level row read from the "level" JSON table, together with LevelTimelineItem, the
 * element type of TableTimeline's item list. The three LoadTable overloads differ only in source
 * (bundle, Resources path, dictionary). All of them try the suffixed name first, fall back to
 * "level", and return null after logging an error if nothing is found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Not loaded on its own; it only appears inside TableTimeline.leveltimelineitems.
/// </summary>
[Serializable]
public class LevelTimelineItem
{
    public float time;
    public int customerType;
    public int[] foods;
}

[Serializable]
public class TableLevel
{
    private const string TAB_FILE = "level";

    public int id; //关卡id
    public string note;
    public int mapId; //对应地图表id
    public int mode; //关卡模式 1-时间模式 2-目标模式

    public int timeout; //关卡时间上限

    public int target; //目标模式

    public int star1; //一星目标

    public int star2; //二星目标

    public int star3; //三星目标

    public float vipProbability; //VIP出现几率

    public int bonusDiamond; //通关奖励

    public int startStory; //开始剧情

    public int endStory; //结束剧情

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableLevel> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();
        TextAsset ta = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (ta == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableLevel>(ta.text);
    }

    public static List<TableLevel> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // With an empty suffix both Resources loads ask for the same path, so the second one
        // cannot succeed where the first failed.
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
        return JsonHelper.FromListJson<TableLevel>(ta.text);
    }

    public static List<TableLevel> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // A suffix of "" turns this into a lookup of "level" followed by an identical second
        // check.
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableLevel>(assets[fileName]);
    }
}
