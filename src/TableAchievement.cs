/*
 * Row type for the achievement table, with three loaders that deserialize a JSON list of rows from
 * an AssetBundle, a Resources path, or a dictionary of asset names to text. Each loader first
 * tries the base name with ABTestSuffix appended, then falls back to the plain name. On failure it
 * logs and returns null, so callers must check the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableAchievement
{
    private const string TAB_FILE = "achievement";

    public int id;          // 成就id
    public int taskId;         // 成就对应任务id
    public string note;     // 备注
    public string name;     // 名称
    public string icon;     // 图标
    public string note2;
    public int limit;       // 是否限制 
    public MapLevel limitInfo;    //只在某些关卡开放
    public int [] targets;  // 3个指标
    public int [] rewardDiamonds;  // 3个钻石奖励
    public int[] rewardCoins;       // 3个金币奖励
    public int canShow;


    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// The fallback name is not checked with Contains, so when neither name exists LoadAsset
    /// returns null and the error path below runs. Example: suffix "_b" tries "achievement_b"
    /// first.
    /// </summary>
    public static List<TableAchievement> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string assetName = TableAchievement.GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(assetName))
        {
            assetName = TableAchievement.GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableAchievement>(textAsset.text);
    }

    public static List<TableAchievement> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string realFile = TableAchievement.GetInstanceFile() + ABTestSuffix;

        // filePath is joined without a separator, so it must already end with one, as a folder
        // path ending in a slash does.
        TextAsset txt = Resources.Load(filePath + realFile, typeof(TextAsset)) as TextAsset;
        if (txt == null)
        {
            realFile = TableAchievement.GetInstanceFile();

            txt = Resources.Load(filePath + realFile, typeof(TextAsset)) as TextAsset;
            if (txt == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableAchievement>(txt.text);
    }

    public static List<TableAchievement> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string assetName = TableAchievement.GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(assetName))
        {
            assetName = TableAchievement.GetInstanceFile();
            
            if (!assets.ContainsKey(assetName))
            {
                Debug.LogError("TextAsset Error:" + assetName);
                return null;
            }
        }

        // Values in the dictionary are the JSON text itself, not paths.
        return JsonHelper.FromListJson<TableAchievement>(assets[assetName]);
    }
}
