/*
 * Defines one row of the shop table, with fields filled from JSON, and three static loaders that
 * read the table from an asset bundle, from Resources, or from a dictionary of name-to-text
 * entries. Each loader first tries the base name with the suffix appended, then falls back to the
 * bare name. If neither is found, it logs an error and returns null. Otherwise it parses the text
 * with JsonHelper.FromListJson into a list of rows.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class TableShop
{
    /// <summary>
    /// Base asset name that every loader starts from; any suffix is appended to it.
    /// </summary>
    const string TAB_FILE = "shop";
    public int id;
    /// <summary>
    /// 配置备注
    /// </summary>
    public string note;
    /// <summary>
    /// 购买产品的名称
    /// </summary>
    public string name;
    public string description;
    /// <summary>
    /// 获得数量
    /// </summary>
    public int amount;
    /// <summary>
    /// 现金消耗(展示价格,可能有折扣)
    /// </summary>
    public double price;
    /// <summary>
    /// 对应价格级别
    /// </summary>
    public string 价格等级;
    public double discount;
    /// <summary>
    /// 购买项目对应的ID
    /// </summary>
    public string product_id;
    public int best_deal;
    /// <summary>
    /// 图标
    /// </summary>
    public string icon;
    public int productType;
    /// <summary>
    /// 购买消息弹框的标题
    /// </summary>
    public string title;
    public string image;
    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    /// <summary>
    /// Example: suffix "_b" looks for "shop_b" and otherwise uses "shop". With the default empty
    /// suffix, both attempts use the same name.
    /// </summary>
    public static List<TableShop> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName))
        {
            fileName = GetInstanceFile();
        }
        // The fallback name is not checked with Contains, so a missing base asset shows up here as
        // a null TextAsset.
        TextAsset ta = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (ta == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }
        return JsonHelper.FromListJson<TableShop>(ta.text);
    }

    public static List<TableShop> LoadTable(string filePath, string ABTestSuffix="")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // The name is appended directly to filePath, so filePath must carry its own trailing
        // separator, e.g. "Tables/" gives "Tables/shop_b".
        TextAsset ta = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
        if (ta == null)
        {
            fileName = GetInstanceFile();
            ta = Resources.Load(filePath + fileName, typeof(TextAsset)) as TextAsset;
            if (ta == null) { 
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }
        return JsonHelper.FromListJson<TableShop>(ta.text);
    }

    public static List<TableShop> LoadTable(Dictionary<string,string> assets, string ABTestSuffix = "")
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
        // Dictionary values are the raw JSON text, keyed by asset name.
        return JsonHelper.FromListJson<TableShop>(assets[fileName]);
    }
}
