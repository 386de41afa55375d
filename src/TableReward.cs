/*
 * Models a reward table row, each holding a list of RewardProps entries, and loads all rows from
 * one of three sources. Whichever source is used, the suffixed name is tried first and the plain
 * "reward" name second. If both fail, an error is logged and null is returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class TableReward
{
    const string TAB_FILE = "reward";
    public int id;
    public string notes;
    public List<RewardProps> rewards;
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    public static List<TableReward> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // Example: suffix "_b" makes the first lookup "reward_b".
        string name = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(name))
        {
            name = GetInstanceFile();
        }
        TextAsset asset = (TextAsset)bundle.LoadAsset(name, typeof(TextAsset)) as TextAsset;
        // A null here means neither name gave a TextAsset; the caller receives null instead of an
        // empty list.
        if (asset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableReward>(asset.text);
    }
    public static List<TableReward> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        TextAsset asset = (TextAsset)Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            // The second Resources.Load runs only when the suffixed path returned null.
            fileName = GetInstanceFile();
            asset = (TextAsset)Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
            if (asset == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableReward>(asset.text);
    }
    public static List<TableReward> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        // The JSON helper's result is passed back unchanged.
        return JsonHelper.FromListJson<TableReward>(assets[fileName]);
    }
}
