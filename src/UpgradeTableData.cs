/*
 * Builds per-item upgrade data from the map's upgrade table, and reads and writes upgrade levels
 * in the current map's saved storage. ParseUpgradeTable groups rows by itemId into UpgradeData,
 * keyed by level, and tracks the highest level and the recommend orders. The first row of each
 * item fixes its type, target, name and links, and triggers the unlock-level lookup. Rows are
 * found by item id and level, or by type and target id through a linear scan. SetLevel writes one
 * level to the target and to every linked cook and food.
 */
using System.Collections.Generic;
using UnityEngine;
using ObviLia.Storage;

public class UpgradeData
{
    /// <summary>
    /// Table rows keyed by level number.
    /// </summary>
    public Dictionary<int, TableUpgrade> m_TableDatas;
    /// <summary>
    /// Maps a level to its recommend order, only for rows with a positive recommendOrder.
    /// </summary>
    public Dictionary<int, int> m_Recommends;

    public int m_ItemId;
    public int m_TargetId;
    public int m_MaxLevel;
    public int m_UnlockLevel;
    public UpgradeType m_Type;
    public string m_Name = string.Empty;

    public List<int> m_TargetCooks;
    public List<int> m_TargetFoods;

    public bool m_CanShow;

    /// <summary>
    /// For Cook types this takes the cooker config's unlock level and leaves the value unchanged if
    /// no config is found. Other types take the lowest OpenLevel among methods whose output,
    /// material or any input is the target, or -1 when none match. Example: matching methods
    /// opening at 5 and 3 give 3.
    /// </summary>
    public void SetUnlockLevel(MapTableManager mapTableMan)
    {
        if (m_Type == UpgradeType.Cook)
        {
            var cookerConfig = mapTableMan.GetCookerByID(m_TargetId);
            if (cookerConfig != null)
            {
                m_UnlockLevel = cookerConfig.unlocklevelId;
            }
        }
        else
        {
            var methods = mapTableMan.GetMethodsList().FindAll(item =>
            {
                return item.outputs == m_TargetId
                || item.material == m_TargetId
                || Utils.ArrayFindIndex(item.inputs, obj =>
                {
                    return obj == m_TargetId;
                }) >= 0;
            });
            m_UnlockLevel = -1;
            if (methods != null && methods.Count > 0)
            {
                for (int i = 0; i < methods.Count; i++)
                {
                    if (m_UnlockLevel == -1 || m_UnlockLevel > methods[i].OpenLevel)
                    {
                        m_UnlockLevel = methods[i].OpenLevel;
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when any level of this item carries the given recommend order.
    /// </summary>
    public bool IsContainRecommend(int recommendOrder)
    {
        if(m_Recommends.ContainsValue(recommendOrder))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Collects recommend orders for levels from level through m_MaxLevel inclusive, in level
    /// order. Example: with recommends {2:7, 4:9} and level 3, the result is [9].
    /// </summary>
    public List<int> GetRecommends(int level)
    {
        List<int> ret = new List<int>();
        for (int i = level; i <= m_MaxLevel; i++)
        {
            if (m_Recommends.ContainsKey(i))
            {
                ret.Add(m_Recommends[i]);
            }
        }
        return ret;
    }
}

public class UpgradeTableData
{
    private Dictionary<int, UpgradeData> m_UpgradeDic;  //升级数据

    public Dictionary<int, UpgradeData> GetUpgradeDic()
    {
        return m_UpgradeDic;
    }

    public void ParseUpgradeTable(MapTableManager mapTableMan)
    {
        List<TableUpgrade> tableUpgradeList = mapTableMan.GetUpgradeList();
        // Each parse replaces the whole dictionary.
        m_UpgradeDic = new Dictionary<int, UpgradeData>();
        for (int i = 0; i < tableUpgradeList.Count; i++)
        {
            TableUpgrade data = tableUpgradeList[i];
            int itemId = data.itemId;

            // Only the first row of an item creates its entry, so type, target, name and links on
            // later rows are ignored.
            if (!m_UpgradeDic.ContainsKey(itemId))
            {
                var itemData = new UpgradeData()
                {
                    m_ItemId = itemId,
                    m_TableDatas = new Dictionary<int, TableUpgrade>(),
                    m_Recommends = new Dictionary<int, int>(),
                    m_Type = (UpgradeType)data.type,
                    m_TargetId = data.target,
                    m_Name = data.Name,
                    m_CanShow = data.show,
                };
                if(data.targetCooks != null && data.targetCooks.Length > 0)
                {
                    itemData.m_TargetCooks = new List<int>();
                    itemData.m_TargetCooks.AddRange(data.targetCooks);
                }
                if (data.targetFoods != null && data.targetFoods.Length > 0)
                {
                    itemData.m_TargetFoods = new List<int>();
                    itemData.m_TargetFoods.AddRange(data.targetFoods);
                }
                itemData.SetUnlockLevel(mapTableMan);
                m_UpgradeDic.Add(itemId, itemData);
            }

            UpgradeData upgradeData = m_UpgradeDic[itemId];
            // Dictionary.Add throws on a second row with the same level for one item; the
            // recommend Add below does the same.
            upgradeData.m_TableDatas.Add(data.Level, data);
            // Holds the highest level seen, not a count: levels 1, 2 and 5 give 5.
            upgradeData.m_MaxLevel = Mathf.Max(upgradeData.m_MaxLevel, data.Level);

            if (data.recommendOrder > 0)
            {
                upgradeData.m_Recommends.Add(data.Level, data.recommendOrder);
            }
        }
    }

    /// <summary>
    /// Reads from the current map's storage: Cook types read content levels and all other types
    /// read food levels.
    /// </summary>
    public int GetCurrentLevel(UpgradeType upgradeType, int id)
    {
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        var mapStorage = storage.mapProxy.GetStorageMap(Singleton<MainDataManager>.Instance.CurrentMap.id);

        int level = 0;
        if (upgradeType == UpgradeType.Cook)
        {
            level = mapStorage.GetContentLevel(id);
        }
        else
        {
            level = mapStorage.GetFoodLevel(id);
        }
        return level;
    }

    /// <summary>
    /// The main target is stored by its type, and every linked cook and food gets the same level.
    /// </summary>
    public void SetLevel(UpgradeType upgradeType, int targetId, List<int> targetCooks, List<int> targetsFoods, int level)
    {
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        var mapStorage = storage.mapProxy.GetStorageMap(Singleton<MainDataManager>.Instance.CurrentMap.id);

        if (upgradeType == UpgradeType.Cook)
        {
            mapStorage.SetContentLevel(targetId, level);
        }
        else
        {
            mapStorage.SetFoodLevel(targetId, level);
        }
        if(targetCooks != null && targetCooks.Count > 0)
        {
            for (int i = 0; i < targetCooks.Count; i++)
            {
                mapStorage.SetContentLevel(targetCooks[i], level);
            }
        }
        if (targetsFoods != null && targetsFoods.Count > 0)
        {
            for (int i = 0; i < targetsFoods.Count; i++)
            {
                mapStorage.SetFoodLevel(targetsFoods[i], level);
            }
        }
    }

    /// <summary>
    /// Returns null when the item or the level is absent.
    /// </summary>
    public TableUpgrade GetLevelDataByItemId(int itemId, int level)
    {
        TableUpgrade ret = null;
        if (m_UpgradeDic.ContainsKey(itemId))
        {
            UpgradeData upgradeData = m_UpgradeDic[itemId];
            if (upgradeData != null && upgradeData.m_TableDatas.ContainsKey(level))
            {
                ret = upgradeData.m_TableDatas[level];
            }
        }
        return ret;
    }

    /// <summary>
    /// Returns the first matching row in dictionary enumeration order, or null when none matches.
    /// </summary>
    public TableUpgrade GetLevelDataByTargetId(int targetId, int level, UpgradeType type)
    {
        TableUpgrade ret = null;
        foreach (var kv in m_UpgradeDic)
        {
            if (kv.Value.m_Type == type && kv.Value.m_TargetId == targetId && kv.Value.m_TableDatas.ContainsKey(level))
            {
                ret = kv.Value.m_TableDatas[level];
                break;
            }
        }
        return ret;
    }
}
