/*
 * Describes one row of the map table and loads the whole table as a list from an AssetBundle, from
 * the Resources folder, or from a dictionary of already-read texts. Each loader tries the base
 * name plus an A/B test suffix first, then falls back to the plain base name. If neither yields
 * text, it logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class TableMap
{
    /// <summary>
    /// Base asset name; all three loaders build their lookup names from it via GetInstanceFile.
    /// </summary>
    const string TAB_FILE = "map";
    public int id;
    public string notes;
    public string name;
    public string desc;
    public string mapData;
    public string assetsPah;
    public string bgm;
    public int extraTime;
    public int extraCustomer;
    public int unlockStars;
    public int unlockMap;
    public string lvImage;
    public string image;
    public string unlockImage;
    public int waiter;
    public string upgradeGroup;
    public string upgradeAtlas;
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    public static List<TableMap> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string name = GetInstanceFile() + ABTestSuffix;
        // Only the suffixed name is tested; the plain "map" is then loaded without a check, so a
        // missing base asset shows up as the null asset below.
        if (!bundle.Contains(name))
        {
            name = GetInstanceFile();
        }
        TextAsset asset = (TextAsset)bundle.LoadAsset(name, typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableMap>(asset.text);
    }
    public static List<TableMap> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // filePath is prefixed with no separator added, so "Tables/" with suffix "_b" loads
        // "Tables/map_b".
        TextAsset asset = (TextAsset)Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            fileName = GetInstanceFile();
            asset = (TextAsset)Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
            if (asset == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableMap>(asset.text);
    }
    public static List<TableMap> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        return JsonHelper.FromListJson<TableMap>(assets[fileName]);
    }
}
