/*
 * Row type for the ad configuration table, with the same three JSON loaders as the other tables:
 * AssetBundle, Resources path and preloaded name-to-text dictionary. Each loader tries the
 * suffixed name, then the plain "adconfig", and returns null after logging when neither is found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableAdConfig
{
    private const string TAB_FILE = "adconfig";

    public int id;    
    public string des;      
    public int type;
    public int canShow;
    public int placeId;     // 广告的位置id,
    public int limitPerDay; // 每天可以播放的次数
    public int showInterval; // 每次插播广告间隔，单位分钟。
    public int levelLimit;  // 从该关开始插播广告。
    public int bonus;       // 奖励水晶个数
    public int backgroundInterval; // 后台倒计时显示播放广告

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableAdConfig> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // With an empty ABTestSuffix both attempts use the same name. The bundle fallback is
        // loaded without a Contains check, so a missing asset shows up as a null TextAsset.
        string assetName = TableAdConfig.GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(assetName))
        {
            assetName = TableAdConfig.GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableAdConfig>(textAsset.text);
    }

    public static List<TableAdConfig> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string realFile = TableAdConfig.GetInstanceFile() + ABTestSuffix;

        // Resources.Load takes a path relative to a Resources folder, without extension, and
        // filePath is prefixed exactly as given.
        TextAsset txt = Resources.Load(filePath + realFile, typeof(TextAsset)) as TextAsset;
        if (txt == null)
        {
            realFile = TableAdConfig.GetInstanceFile();

            txt = Resources.Load(filePath + realFile, typeof(TextAsset)) as TextAsset;
            if (txt == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableAdConfig>(txt.text);
    }

    public static List<TableAdConfig> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string assetName = TableAdConfig.GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(assetName))
        {
            assetName = TableAdConfig.GetInstanceFile();
            
            if (!assets.ContainsKey(assetName))
            {
                Debug.LogError("TextAsset Error:" + assetName);
                return null;
            }
        }

        // This line is reached only after a ContainsKey check succeeded, so the lookup cannot
        // throw for a missing key.
        return JsonHelper.FromListJson<TableAdConfig>(assets[assetName]);
    }
}
