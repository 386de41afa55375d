/*
 * Upgrade row type for the "upgrade" JSON table. It holds costs in coin and diamond, target cooks
 * and foods as integer arrays, and paired description strings and values for food price, capacity,
 * output count and the cook, cooked and burn times. The loaders match the other tables: suffixed
 * name first, plain "upgrade" second, and null with a logged error when neither is present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableUpgrade
{
    private const string TAB_FILE = "upgrade";
    public int id;
    /// <summary>
    /// itemId is separate from id, and GetUpgradeByID searches only id.
    /// </summary>
    public int itemId;
    public string Notes;
    public string Name;
    public bool show;
    public int Level;
    public int type;
    public int target;
    public int[] targetCooks;
    public int[] targetFoods;
    public string Image;
    public int costCoin;
    public int costDiamond;
    public int exp;
    public string desFoodPrice;
    public int foodPrice;
    public string desCapacity;
    public int capacity;
    public string desOutputCount;
    public int outputCount;
    public string desCookTime;
    public int cookTime;
    public string descCookedTime;
    public int cookedTime;
    public string descBurnTime;
    public int burnTime;
    public int recommendOrder;

    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableUpgrade> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(fileName))
            fileName = GetInstanceFile();
        // A suffixed asset that exists but is not a TextAsset makes ta null and ends in the error
        // path, with no retry of "upgrade".
        TextAsset ta = bundle.LoadAsset(fileName, typeof(TextAsset)) as TextAsset;
        if (ta == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableUpgrade>(ta.text);
    }

    public static List<TableUpgrade> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string fileName = GetInstanceFile() + ABTestSuffix;
        // Suffix "_x" with path "T/" tries "T/upgrade_x", then "T/upgrade".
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
        return JsonHelper.FromListJson<TableUpgrade>(ta.text);
    }

    public static List<TableUpgrade> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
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

        // Only the selected key's text is parsed; other keys in the dictionary are ignored.
        return JsonHelper.FromListJson<TableUpgrade>(assets[fileName]);
    }
}
