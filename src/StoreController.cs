/*
 * Shows the shop pop-up for one product type, listing a StoreItem for each shop row of that type.
 * OnOpened sets the title and builds the list. Start then lines up the item effects with the
 * parent canvas, logs the shop opening and runs StoreManager's handling of unfinished purchases as
 * a coroutine of this window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class StoreController : UIPopWindow
{
    public StoreProductType m_StoreType;
    public ScrollRect m_ScrollView;
    public StoreItem m_PrefabItem;
    public Text m_TitleText;

    public GameObject m_HavePurchagedNode;

    private List<StoreItem> m_Items = new List<StoreItem>();
    // Use this for initialization
    void Start()
    {
        Canvas sourceCanvas = this.gameObject.transform.parent.GetComponent<Canvas>();
        if (sourceCanvas != null)
        {
            // Items exist here because OnOpened runs before Start; each gets the canvas order as
            // the base for its effect.
            for (int i = 0; i < m_Items.Count; i++)
            {
                m_Items[i].SetEffectOrder(sourceCanvas.sortingOrder);
            }
        }

        Singleton<LogMan>.Instance.PopupShop();

        // Started once the window shows: UIManager deactivates it right after OnOpened, which stops coroutines.
        var session = Singleton<StoreManager>.Instance.DealUnfinishedSession();
        if (session != null)
        {
            StartCoroutine(session);
        }
    }
    void OnDestroy()
    {
        Singleton<LogMan>.Instance.CloseShop();
    }

    protected override void OnOpened(System.Object arg)
    {
        // arg must be a boxed StoreProductType; unboxing any other value throws.
        m_StoreType = (StoreProductType)arg;
        // Types other than Coin keep the diamond title.
        EnumTextKey key = EnumTextKey.ui_store_title_diamond;
        switch (m_StoreType)
        {
            case StoreProductType.Diamond:
                key = EnumTextKey.ui_store_title_diamond;
                break;
            case StoreProductType.Coin:
                key = EnumTextKey.ui_store_title_coin;
                break;
            default:
                break;
        }
        m_TitleText.text = Singleton<LanguageManager>.Instance.GetStringByKey(key);
        // The node is shown only while IsPurchaged returns false.
        m_HavePurchagedNode.SetActive(!SingletonPersistent<StorageManager>.Instance.IsPurchaged());
        RefreshView();
    }
    private void RefreshView()
    {
        GameObjectVisitor.RemoveAllChildren(m_ScrollView.content.gameObject);
        List<TableShop> tableShops = TableManager.GetShopList();
        for (int i = 0; i < tableShops.Count; i++)
        {
            // Only rows whose productType equals the window's type are listed, in table order.
            if (tableShops[i].productType == (int)m_StoreType)
            {
                StoreItem item = CreateItem();
                item.SetData(tableShops[i]);
                m_Items.Add(item);
            }
        }
    }

    private StoreItem CreateItem()
    {
        StoreItem item = Object.Instantiate(m_PrefabItem);
        item.gameObject.SetActive(true);
        // Passing false keeps the prefab's local layout instead of its world position.
        item.transform.SetParent(m_ScrollView.content.transform, false);
        return item;
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        for (int i = 0; i < m_Items.Count; i++)
        {
            m_Items[i].HideEffect();
        }
    }
}
