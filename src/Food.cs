/*
 * Represents one food portion: a table row plus order and scorched flags, and one lazily built
 * display object. GetFoodObj makes an empty object with a SortingGroup, returns it at once, and
 * fills it later with icon parts loaded for the current map. RefreshScorched tints every child
 * sprite, and it runs again when the parts arrive. Price looks up the upgrade row for this food's
 * stored level. DestroySelf drops the cached object so the next GetFoodObj call rebuilds it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// 一份食物(订单中的, 服务员手上的, 或厨具上的)。
/// 显示用的物体由食物表的图标部件拼成, 按需创建并缓存。
/// </summary>
public class Food
{
    public TableFood data;
    public bool IsOrder;
    public bool Scorched;

    static readonly Color SCORCHED_COLOR = new Color(0.35f, 0.3f, 0.3f, 1f);

    GameObject m_FoodObj;
    bool m_IsOrderObj;

    /// isOrderIcon: true用订单图标(orderIcon), false用场景图标(scenIcon)
    public GameObject GetFoodObj(bool isOrderIcon)
    {
        // Only one object is cached, so asking for the other icon kind destroys the current object
        // and builds a new one.
        if (m_FoodObj != null && m_IsOrderObj != isOrderIcon)
        {
            DestroySelf();
        }
        // With no data row no object is made and null is returned.
        if (m_FoodObj == null && data != null)
        {
            m_IsOrderObj = isOrderIcon;
            GameObject obj = new GameObject("food_" + data.id);
            obj.AddComponent<SortingGroup>();
            m_FoodObj = obj;

            List<FoodIcon> icons = isOrderIcon ? data.orderIcon : data.scenIcon;
            TableMap map = TableManager.GetMapByID(LevelManager.m_MapId);
            // With no icons or no map row, the empty object is returned and never gets parts.
            if (icons != null && icons.Count > 0 && map != null)
            {
                ResourceManager.LoadFoodPrefabs(map.assetsPah, icons, (List<GameObject> parts) =>
                {
                    for (int i = 0; i < parts.Count; i++)
                    {
                        // The parts come back in a callback. If the object was destroyed in the
                        // meantime (DestroySelf or an icon-kind switch), the loaded parts are
                        // destroyed instead of being left without a parent.
                        if (obj == null)
                        {
                            GameObject.Destroy(parts[i]);
                            continue;
                        }
                        parts[i].transform.SetParent(obj.transform);
                        parts[i].transform.Reset();
                    }
                    // The tint is applied here because the object has no SpriteRenderers before
                    // its parts arrive.
                    RefreshScorched();
                });
            }
        }
        return m_FoodObj;
    }

    /// 烧焦的食物变暗
    public void RefreshScorched()
    {
        if (m_FoodObj == null)
        {
            return;
        }
        SpriteRenderer[] renderers = m_FoodObj.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].color = Scorched ? SCORCHED_COLOR : Color.white;
        }
    }

    /// 当前关卡中这道菜的售价(受菜品升级等级影响)
    public int Price
    {
        get
        {
            StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(LevelManager.m_MapId, true);
            UpgradeTableData upgrade = Singleton<MainDataManager>.Instance.GetUpgradeTableData(Singleton<MainDataManager>.Instance.CurrentMapId);
            // With no upgrade data or no row for the stored food level, the price is 0.
            TableUpgrade level = upgrade != null ? upgrade.GetLevelDataByTargetId(data.id, storageMap.GetFoodLevel(data.id), UpgradeType.Food) : null;
            return level != null ? level.foodPrice : 0;
        }
    }

    public void DestroySelf()
    {
        if (m_FoodObj != null)
        {
            GameObject.Destroy(m_FoodObj);
        }
        m_FoodObj = null;
    }
}
