/*
 * Defines the props table row and loads every row as a List<TableProps> from a bundle, from
 * Resources or from in-memory text. Lookups go from the suffixed name to the plain "props" name. A
 * failure at both steps yields a logged error and a null result rather than an exception.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class TableProps
{
    const string TAB_FILE = "props";
    public int id;
    public string name;
    public string note;
    public int type;
    public string logName;
    public string icon;
    public string title;
    public string description;
    public int initial;
    public int amount;
    public int priceType;
    public int price;
    public int duration;
    public int expAdd;
    public int extra;
    public int extraExp;
    public MapLevel limit;
    public int mapId;
    public int cookerId;
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    /// <summary>
    /// Returns null when no text asset is found, so callers must check the result before iterating
    /// it.
    /// </summary>
    public static List<TableProps> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string name = GetInstanceFile() + ABTestSuffix;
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
        return JsonHelper.FromListJson<TableProps>(asset.text);
    }
    public static List<TableProps> LoadTable(string filePath, string ABTestSuffix = "")
    {
        // For filePath "Config/" and suffix "_a", the first load reads "Config/props_a" and the
        // second reads "Config/props".
        string fileName = GetInstanceFile() + ABTestSuffix;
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
        return JsonHelper.FromListJson<TableProps>(asset.text);
    }
    public static List<TableProps> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // This ContainsKey check keeps the later dictionary indexer from throwing
        // KeyNotFoundException on a missing key.
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                // fileName already holds the base name here, so the log shows "props".
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }
        return JsonHelper.FromListJson<TableProps>(assets[fileName]);
    }
}
