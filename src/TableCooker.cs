/*
 * Defines a cooker row read from the JSON table named "cooker" and three static loaders that
 * MapTableManager calls, one per source. Each loader tries the base name plus the given suffix and
 * falls back to the base name. On failure it logs an error and returns null; otherwise it hands
 * the text to JsonHelper.FromListJson for a list of rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableCooker
{
    private const string TAB_FILE = "cooker";
    public int id; //id
    public string notes; //注释
    public int[] methods; //食物ID列表

    public int[] weights; //权重列表（顺序与食物列表对应）

    public string prefab; //烹饪对象prefab名

    public int progress; //烹饪时进度条每次增加多少，以100为单位（eg：50代表烹饪一次50%）

    public int unlocklevelId; //烹饪机对应的解锁关卡

    public int group; //烹饪机所属组

    public string soundBegan; //烹饪开始音效名

    public string soundWorking; //烹饪中音效名

    public string soundEnded; //烹饪结束音效名

    public string soundBurnt; //烹饪烧焦音效名

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableCooker> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // With suffix "_b" the bundle is asked for "cooker_b", and "cooker" is used only when that
        // name is absent.
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();
        TextAsset ta = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (ta == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableCooker>(ta.text);
    }

    public static List<TableCooker> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // Here existence is tested by loading, so a suffixed asset that is not a TextAsset also
        // triggers the fallback, unlike the bundle loader.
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
        return JsonHelper.FromListJson<TableCooker>(ta.text);
    }

    public static List<TableCooker> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!assets.ContainsKey(fileName))
        {
            fileName = GetInstanceFile();
            if (!assets.ContainsKey(fileName))
            {
                // The logged name is the base name, since the suffixed key was already replaced.
                Debug.LogError("TextAsset Error:" + fileName);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableCooker>(assets[fileName]);
    }
}
