/*
 * Describes a task table row, including a nested MapLevel value, and loads the task table's rows
 * from JSON text. Each of three static loaders tries the name with ABTestSuffix appended before
 * "task". If both lookups miss, it logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class TableTask
{
    const string TAB_FILE = "task";
    public int id;
    public int taskid;
    public string note;
    public int weight;
    public int group;
    public string icon;
    public int limit;
    public MapLevel limitInfo;
    public string name;
    public string note2;
    public int count;
    public int rewardExp;
    public int rewardCoin;
    public int rewardGem;
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    public static List<TableTask> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // Suffix "_x" gives "task_x"; an empty suffix leaves "task", making the Contains check
        // moot.
        string name = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(name))
        {
            name = GetInstanceFile();
        }
        TextAsset asset = (TextAsset)bundle.LoadAsset(name, typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            // Logged as the base name regardless of which lookup failed.
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableTask>(asset.text);
    }
    public static List<TableTask> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // Concatenation adds no slash, so filePath needs its own trailing separator.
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
        return JsonHelper.FromListJson<TableTask>(asset.text);
    }
    public static List<TableTask> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            // Second check on the base key; without it the indexer below would throw on a missing
            // table.
            if (!assets.ContainsKey(fileName))
            {
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }
        return JsonHelper.FromListJson<TableTask>(assets[fileName]);
    }
}
