/*
 * OnOpened loads the current map's storage and upgrade table, then builds the recommend list
 * before the items, since CreateItems picks its starting row from m_CurrentRecommend. OnBuy checks
 * both currencies before spending, raises the level by one through the table data and drops the
 * bought order from the list. m_IsPlayingEffect then blocks further purchases until
 * ShowUpgradeEffectEnd clears it and redraws the items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The kitchen upgrade window of the current map: one item per upgrade that the table shows (locked until the
// player reaches its unlock level), and the detail of the selected one with its buy button. Upgrades carry
// recommend orders: the smallest order not bought yet is the recommended upgrade, until the recommendation
// reaches a locked item. Buying pays the current level's coins and diamonds and raises the level of the target
// and of its linked cookers and foods; the items refresh once the upgrade effect has played.
public class UpgradeController : UIPopWindow
{
    public enum OpenType
    {
        Normal,
        LevelFail,
    }

    public ScrollRect m_ScrollView;
    public UpgradeItemController m_ItemPrefab;
    public UpgradeDetailController m_Detail;
    public UpgradeEffect m_UpgradeEffect;

    public StorageMap m_StorageMap;
    public int m_CurrentRecommend;
    /// <summary>
    /// Kept sorted ascending: RefreshRecommend sorts it and OnBuy only removes entries, so index 0
    /// is the smallest open order.
    /// </summary>
    public List<int> m_CanRecommend = new List<int>();

    private UpgradeTableData m_UpgradeTableData;
    private List<UpgradeItemController> m_Items = new List<UpgradeItemController>();
    private UpgradeItemController m_SelectItem;
    private int m_SelectRow;
    /// <summary>
    /// True from a purchase until ShowUpgradeEffectEnd; while it is set, OnBuy returns without
    /// charging anything.
    /// </summary>
    private bool m_IsPlayingEffect;

    void Start()
    {
        // The effect takes the sorting order of the parent Canvas so it draws on the window's
        // layer; without such a Canvas it keeps its own order.
        Canvas canvas = transform.parent != null ? transform.parent.GetComponent<Canvas>() : null;
        if (canvas != null && m_UpgradeEffect != null)
        {
            m_UpgradeEffect.SetOrder(canvas.sortingOrder);
        }
    }

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        // Every later method reads m_StorageMap and m_UpgradeTableData, so both are filled here
        // before anything else is built.
        int mapId = Singleton<MainDataManager>.Instance.CurrentMap.id;
        m_StorageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapId, true);
        m_UpgradeTableData = Singleton<MainDataManager>.Instance.GetUpgradeTableData(mapId);
        m_Detail.SetParent(this);
        if (m_UpgradeEffect != null)
        {
            m_UpgradeEffect.m_Parent = this;
        }

        RefreshRecommend();
        CreateItems();
    }

    private void RefreshRecommend()
    {
        m_CanRecommend.Clear();
        foreach (var kv in m_UpgradeTableData.GetUpgradeDic())
        {
            UpgradeData data = kv.Value;
            if (data.m_CanShow)
            {
                // Only orders of the next level count: an upgrade at level 2 adds what
                // GetRecommends gives for level 3, so orders of levels already bought drop out.
                m_CanRecommend.AddRange(data.GetRecommends(GetCurrentLevel(data.m_Type, data.m_TargetId) + 1));
            }
        }
        m_CanRecommend.Sort();
        // Example: orders 7, 3 and 12 sort to 3, 7, 12, and 3 becomes the current recommend.
        m_CurrentRecommend = m_CanRecommend.Count > 0 ? m_CanRecommend[0] : 0;
    }

    // The recommended item is selected first, else the first one.
    private void CreateItems()
    {
        GameObjectVisitor.RemoveAllChildren(m_ScrollView.content.gameObject);
        m_Items.Clear();
        m_SelectItem = null;

        List<UpgradeData> datas = new List<UpgradeData>();
        foreach (var kv in m_UpgradeTableData.GetUpgradeDic())
        {
            if (kv.Value.m_CanShow)
            {
                datas.Add(kv.Value);
            }
        }
        // FindIndex gives -1 when no shown upgrade holds the current recommend, and Max turns that
        // into row 0.
        m_SelectRow = Mathf.Max(0, datas.FindIndex(data => data.IsContainRecommend(m_CurrentRecommend)));

        int newestLevel = m_StorageMap.GetNewestLevel(true);
        for (int row = 0; row < datas.Count; row++)
        {
            UpgradeItemController item = Instantiate(m_ItemPrefab);
            item.gameObject.SetActive(true);
            item.transform.SetParent(m_ScrollView.content.transform, false);
            item.SetParent(this);
            m_Items.Add(item);
            // An item is locked while this map's newest level is below its unlock level: newest 5
            // against unlock 8 gives a locked item, and 8 against 8 gives an open one.
            item.Show(datas[row], newestLevel < datas[row].m_UnlockLevel, row);
        }
    }

    public int GetCurrentLevel(UpgradeType type, int targetId)
    {
        return m_UpgradeTableData.GetCurrentLevel(type, targetId);
    }

    public TableUpgrade GetLevelData(int itemId, int level)
    {
        return m_UpgradeTableData.GetLevelDataByItemId(itemId, level);
    }

    public TableUpgrade GetLevelDataByTargetId(int targetId, int level, UpgradeType type)
    {
        return m_UpgradeTableData.GetLevelDataByTargetId(targetId, level, type);
    }

    public int GetSelectRow()
    {
        return m_SelectRow;
    }

    public void SelectItem(UpgradeItemController item, bool isLock)
    {
        // Only a different earlier item is unselected, so picking the same item again just
        // refreshes the detail.
        if (m_SelectItem != null && m_SelectItem != item)
        {
            m_SelectItem.UnSelected();
        }
        m_SelectItem = item;
        m_SelectRow = item.GetRow();
        item.Selected();
        m_Detail.Refresh(item.GetUpgradeData(), isLock);
    }

    /// <summary>
    /// recommendOrder is removed from m_CanRecommend whether or not it is the current recommend.
    /// </summary>
    public void OnBuy(int recommendOrder)
    {
        if (m_SelectItem == null || m_IsPlayingEffect)
        {
            return;
        }
        UpgradeData data = m_SelectItem.GetUpgradeData();
        int level = GetCurrentLevel(data.m_Type, data.m_TargetId);
        if (level >= data.m_MaxLevel)
        {
            return;
        }

        // The cost comes from the current level's row: going from level 2 to 3 pays what the level
        // 2 row lists.
        TableUpgrade current = GetLevelData(data.m_ItemId, level);
        StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        // Both balances are checked before either is spent, so a lack of diamonds never leaves
        // coins taken; a lack of coins shows a message, and a lack of diamonds opens the diamond
        // store.
        if (currency.coins < current.costCoin)
        {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.common_tips_needcoin, EnumTextKey.common_ok);
            return;
        }
        if (currency.diamonds < current.costDiamond)
        {
            Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/store", null, StoreProductType.Diamond);
            return;
        }
        if (current.costCoin > 0)
        {
            Singleton<CoinManager>.Instance.CostCoin(current.costCoin, "upgrade", data.m_ItemId);
        }
        if (current.costDiamond > 0)
        {
            Singleton<DiamondManager>.Instance.CostDiamond(current.costDiamond, "upgrade", data.m_ItemId);
        }
        m_UpgradeTableData.SetLevel(data.m_Type, data.m_TargetId, data.m_TargetCooks, data.m_TargetFoods, level + 1);

        m_CanRecommend.Remove(recommendOrder);
        // The current recommend moves on only when the bought order was the current one; the list
        // stays sorted, so with 3, 7 and 12 and 3 bought, 7 takes over.
        if (recommendOrder == m_CurrentRecommend)
        {
            m_CurrentRecommend = m_CanRecommend.Count > 0 ? m_CanRecommend[0] : 0;
        }

        EventManager.Instance.Trigger<UpgradeEvent>().Trigger();
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_UpgradeLevel);

        // The flag is set before the effect starts; without an effect object the end handler runs
        // at once and clears it again within this call.
        m_IsPlayingEffect = true;
        if (m_UpgradeEffect != null)
        {
            m_UpgradeEffect.ShowEffect();
        }
        else
        {
            ShowUpgradeEffectEnd();
        }
    }

    // The bought item shows its new level (and its max-level check when it got there); the others move the
    // recommend mark.
    public void ShowUpgradeEffectEnd()
    {
        m_IsPlayingEffect = false;
        for (int i = 0; i < m_Items.Count; i++)
        {
            UpgradeItemController item = m_Items[i];
            if (item == m_SelectItem)
            {
                UpgradeData data = item.GetUpgradeData();
                item.Show(data, false, item.GetRow(), GetCurrentLevel(data.m_Type, data.m_TargetId) >= data.m_MaxLevel);
            }
            else
            {
                item.Refresh();
            }
        }
    }
}
