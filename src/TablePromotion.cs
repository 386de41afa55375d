/*
 * Holds the fields of a promotion table row and turns stored JSON text into a list of such rows
 * through three static LoadTable overloads. The overloads differ only in where the text comes
 * from, and each prefers a suffixed variant of the base name before falling back to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class TablePromotion
{
    const string TAB_FILE = "promotion";
    public int id;
    public int isOpen;
    public string appName;
    public string appId;
    public string scheme;
    public int[] platform;
    public string picture;
    public string url;
    public int level;
    public int priority;
    public int autoOpen;
    public int coolDown;
    public int reward;
    public int coolDownLater;
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }
    public static List<TablePromotion> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // With ABTestSuffix "_v2" the bundle is asked for "promotion_v2"; if that is absent,
        // "promotion" is used instead.
        string name = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(name))
        {
            name = GetInstanceFile();
        }
        TextAsset asset = (TextAsset)bundle.LoadAsset(name, typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            // The log names the base file, even when the suffixed name was the one tried first.
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TablePromotion>(asset.text);
    }
    public static List<TablePromotion> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        TextAsset asset = (TextAsset)Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        // Resources.Load returns null for a missing path, which triggers the retry; with an empty
        // suffix both attempts request the same path.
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
        return JsonHelper.FromListJson<TablePromotion>(asset.text);
    }
    public static List<TablePromotion> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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
        // Reached only when a key is present, so the indexer cannot miss.
        return JsonHelper.FromListJson<TablePromotion>(assets[fileName]);
    }
}
