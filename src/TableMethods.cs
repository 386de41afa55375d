/*
 * Describes one methods row, read from the "methods" JSON table, with loaders for a bundle, a
 * Resources path or an in-memory dictionary that MapTableManager uses to fill its methods list.
 * inputs, outputs and nextId are plain integers that this class does not resolve. Following them
 * is left to callers, for example through the GetByID lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableMethods
{
    private const string TAB_FILE = "methods";
    public int id; //id
    public string notes; //注释
    public int type; //合成类型：0无 1生食 2烹饪 3制作

    /// <summary>
    /// 烹饪阶段烹饪总时间
    /// </summary>
    public int cookTime; //烹饪阶段烹饪总时间

    public int[] cookedTime; //食物烹饪熟透阶段持续总时间

    public int burnTime; //食物烧焦阶段持续总时间

    /// <summary>
    /// 对应所需投放的食物ID列表（基础食材表和合成表）
    /// </summary>
    public int[] inputs;

    public int material; //所需投放的食物材质类型

    /// <summary>
    /// 烹饪完毕后对应的食物ID
    /// </summary>
    public int outputs;

    public int outputCount; //烹饪完毕后对应的食物输出数量

    public int nextId; //继续制作同一道菜品的一下阶段菜品ID（如果有）

    public int OpenLevel; //升级解锁

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableMethods> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // The fallback only checks presence in the bundle, so with suffix "_test" a bundle lacking
        // "methods_test" loads "methods".
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();
        TextAsset ta = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (ta == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableMethods>(ta.text);
    }

    public static List<TableMethods> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        var ta = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        // A failed suffixed load stays silent and only a failure of the plain load is logged, so
        // each table logs at most one error.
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
        return JsonHelper.FromListJson<TableMethods>(ta.text);
    }

    public static List<TableMethods> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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

        // Reached with fileName set to whichever key exists, suffixed first.
        return JsonHelper.FromListJson<TableMethods>(assets[fileName]);
    }
}
