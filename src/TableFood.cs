/*
 * Food row type deserialized from the "food" text, whose orderIcon and scenIcon hold FoodIcon
 * lists, with the same three loaders as the other tables. Every loader prefers the suffixed name,
 * falls back to "food", and returns null after logging when neither exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableFood
{
    private const string TAB_FILE = "food";
    public int id;
    public string notes;
    public string name;
    public int dish;
    public int substitute;
    public int dineType;
    public string audio;
    public string upgradeIcon;
    public List<FoodIcon> orderIcon;
    public List<FoodIcon> scenIcon;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableFood> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // Only a missing asset triggers the fallback; if the suffixed asset exists but is not a
        // TextAsset, the cast yields null and the error path runs without trying "food".
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();
        TextAsset ta = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (ta == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableFood>(ta.text);
    }

    public static List<TableFood> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // Passing "Data/" and suffix "2" first loads "Data/food2", then "Data/food".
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
        return JsonHelper.FromListJson<TableFood>(ta.text);
    }

    public static List<TableFood> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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

        // The dictionary value is the raw JSON text itself, not a path.
        return JsonHelper.FromListJson<TableFood>(assets[fileName]);
    }
}
