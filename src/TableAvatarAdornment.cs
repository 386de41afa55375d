/*
 * Row type for avatar outfits, holding sprites for three views, price and unlock data, and a
 * skill. Three loaders read the table as a JSON list from an AssetBundle, a Resources path or a
 * name-to-text dictionary. Each loader prefers the name with ABTestSuffix appended, falls back to
 * "avataradornment", and returns null after logging when neither resolves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TableAvatarAdornment
{
    private const string TAB_FILE = "avataradornment";

    public int id;         // 装扮id
    public string notes;     // 备注
    public string name;    //装扮名字
    public string icon;    //装扮小图标
    public SlotSpriteData side;   // 侧面形象
    public SlotSpriteData positive;  // 正面形象
    public SlotSpriteData back;      // 背面形象
    public string[] exclusions; //排除包括自身装扮
    public int priceType;       //0金钱，1钻石，2广告，3，等级达成
    public float price;         //价格
    public int unlockChefLevel; // 解锁所需大厨等级
    public string desc;         //描述
    public int skillType;       // 技能类型， 0加分， 1延时， 2 加金币, 3, 转收藏卡
    public int skillValue;      // 技能增加数值


    public static string GetInstanceFile()
    {
        return TAB_FILE;
    }

    public static List<TableAvatarAdornment> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
    {
        // The suffix is appended directly, so it must carry any separator it needs.
        string assetName = TableAvatarAdornment.GetInstanceFile() + ABTestSuffix;
        if (!bundle.Contains(assetName))
        {
            assetName = TableAvatarAdornment.GetInstanceFile();
        }

        TextAsset textAsset = bundle.LoadAsset(assetName, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
        {
            Debug.LogError("TextAsset Error:" + GetInstanceFile());
            return null;
        }

        return JsonHelper.FromListJson<TableAvatarAdornment>(textAsset.text);
    }

    public static List<TableAvatarAdornment> LoadTable(string filePath, string ABTestSuffix = "")
    {
        string realFile = TableAvatarAdornment.GetInstanceFile() + ABTestSuffix;

        // The first attempt uses the suffixed name; only a null result triggers the plain-name
        // retry.
        TextAsset txt = Resources.Load(filePath + realFile, typeof(TextAsset)) as TextAsset;
        if (txt == null)
        {
            realFile = TableAvatarAdornment.GetInstanceFile();

            txt = Resources.Load(filePath + realFile, typeof(TextAsset)) as TextAsset;
            if (txt == null)
            {
                Debug.LogError("TextAsset Error:" + GetInstanceFile());
                return null;
            }
        }

        return JsonHelper.FromListJson<TableAvatarAdornment>(txt.text);
    }

    public static List<TableAvatarAdornment> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        string assetName = TableAvatarAdornment.GetInstanceFile() + ABTestSuffix;
        // The second ContainsKey guards the indexer below, which would throw KeyNotFoundException
        // for an absent key.
        if (!assets.ContainsKey(assetName))
        {
            assetName = TableAvatarAdornment.GetInstanceFile();
            
            if (!assets.ContainsKey(assetName))
            {
                Debug.LogError("TextAsset Error:" + assetName);
                return null;
            }
        }

        return JsonHelper.FromListJson<TableAvatarAdornment>(assets[assetName]);
    }
}
