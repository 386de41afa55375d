/*
 * Purchase panel that lists the outfit pieces the player picked but does not own, and keeps
 * running coin and diamond totals for them. Save resets the totals and flags, stores the picked
 * clothes, adornments and hair, fills the scroll list with a DressupBought for each unowned piece,
 * and writes already-owned picks straight into the stored avatar. Toggling a list entry calls
 * OnProductChanged, which adjusts the totals and inclusion flags and forwards the change to the
 * Controller. OnBuyAll checks both balances, charges the totals, marks the included pieces owned
 * and worn, and logs the outfit and the purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using System.Collections.Generic;

/// <summary>
/// ui盖在人物上方的选项框
/// </summary>
public class DressupShopBuy : DressupShop
{
    public SpriteAtlas m_AvatarIcons;
    public ScrollRect m_ScrollView;
    public DressupBought m_PrefabItem;

    public Text m_CoinText;
    public Text m_DiamondText;
    public Text m_TitleText;
    public GameObject m_CoinObject;
    public GameObject m_DiamondObject;
    public GameObject m_BuyAllObject;
    public GameObject m_BuyNoneObject;

    TableAvatarClothes clothes;
    TableAvatarHairStyle hair;
    int coinAmount;
    int diamondAmount;

    /// <summary>
    /// True means the chosen clothes or hair is included in OnBuyAll; Save resets both to true, and
    /// deselecting the entry in the list sets them to false.
    /// </summary>
    bool flagClothes = true;
    /// <summary>
    /// Maps an adornment id to whether it is included in OnBuyAll; an id missing here counts as
    /// included.
    /// </summary>
    Dictionary<int, bool> flagAdornments = new Dictionary<int, bool>();
    List<TableAvatarAdornment> adornments = new List<TableAvatarAdornment>();
    bool flagHair = true;

    /// <summary>
    /// Parent rect of the currency icons, rebuilt in RefreshUI; it stays null if the diamond object
    /// has no parent.
    /// </summary>
    RectTransform currencyLayout;
    // Use this for initialization
    void Start()
    {
        if(m_DiamondObject != null && m_DiamondObject.transform.parent != null)
        {
            currencyLayout = m_DiamondObject.transform.parent.GetComponent<RectTransform>();
        }
    }

    void RefreshUI()
    {
        m_TitleText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_dressup_buycount), Controller.BuyCount);
        m_CoinText.text = coinAmount.ToString();
        m_DiamondText.text = diamondAmount.ToString();
        m_CoinObject.SetActive(coinAmount > 0);
        m_DiamondObject.SetActive(diamondAmount > 0);
        // Buy-all is offered only when something costs coins or diamonds; otherwise the buy-none
        // object shows.
        bool existingNew = coinAmount > 0 || diamondAmount > 0;
        m_BuyAllObject.SetActive(existingNew);
        m_BuyNoneObject.SetActive(!existingNew);
        if(currencyLayout != null)
        {
            LayoutRebuilder.MarkLayoutForRebuild(currencyLayout);
        }
    }

    /// <summary>
    /// 读取本地存储获取玩家拥有的服饰。将未拥有的服饰加入展示列表
    /// </summary>
    public bool Save(TableAvatarClothes clothes, List<TableAvatarAdornment> adornments, TableAvatarHairStyle hair)
    {
        coinAmount = 0;
        diamondAmount = 0;
        flagClothes = flagHair = true;
        flagAdornments.Clear();
        this.clothes = clothes;
        this.adornments.Clear();
        this.adornments.AddRange(adornments);
        this.hair = hair;
        GameObjectVisitor.RemoveAllChildren(m_ScrollView.content.gameObject);
        var avatar = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
        
        DressupBought item = null;
        // Clothes get a list entry only when they are neither default nor owned; otherwise they
        // are worn at once by storing their id.
        if(clothes!=null && clothes.isDefault != 1 && !IsOwned(clothes.id, AvatarType.Clothes))
        {
            item = CreateItem();
            item.Show(clothes, m_AvatarIcons.GetSprite(clothes.icon));
            AddProductPrice(clothes.priceType, clothes.price);
        }
        else if(clothes != null)
        {
            avatar.clothes = clothes.id;
        }
        // Walks backwards so that RemoveAt does not skip entries, dropping worn adornments that
        // are absent from the new selection. Worn [3,5,8] with selection {5} removes 8, keeps 5
        // and removes 3, leaving [5].
        for(int i = avatar.adorns.Count - 1; i >= 0; --i)
        {
            if(adornments.FindIndex((TableAvatarAdornment ad) => {
                return ad.id == avatar.adorns[i];
            }) < 0)
            {
                avatar.adorns.RemoveAt(i);
                avatar.IsDirty = true;
            }
        }
        // Unowned adornments get an entry and a price, and owned ones are added to the worn list;
        // adornments have no default check.
        for (int i = 0; i < adornments.Count; ++i)
        {
            if(!IsOwned(adornments[i].id, AvatarType.Adornment))
            {
                item = CreateItem();
                item.Show(adornments[i], m_AvatarIcons.GetSprite(adornments[i].icon));
                AddProductPrice(adornments[i].priceType, adornments[i].price);
            }
            else
            {
                if(!avatar.adorns.Contains(adornments[i].id))
                {
                    avatar.adorns.Add(adornments[i].id);
                    avatar.IsDirty = true;
                }
            }
        }
        if (hair != null && hair.isDefault != 1 && !IsOwned(hair.id, AvatarType.HairStyle))
        {
            item = CreateItem();
            item.Show(hair, m_AvatarIcons.GetSprite(hair.icon));
            AddProductPrice(hair.priceType, hair.price);
        }
        else if(hair != null)
        {
            avatar.hair = hair.id;
        }
        RefreshUI();
        // Returns true when anything must be paid for; one unowned clothes piece costing 100 coins
        // gives coinAmount 100 and true.
        return coinAmount > 0 || diamondAmount > 0;
    }

    /// <summary>
    /// Price type 0 adds to coins and 1 adds to diamonds; any other value is ignored. Each price is
    /// rounded on its own, with halves going to even: two 1.5 items give 2 + 2 = 4, while one 2.5
    /// item gives 2.
    /// </summary>
    void AddProductPrice(int priceType, float price)
    {
        if(priceType == 0)
        {
            coinAmount += Mathf.RoundToInt(price);
        }
        else if(priceType == 1)
        {
            diamondAmount += Mathf.RoundToInt(price);
        }
    }

    /// <summary>
    /// Subtracts the same rounded amount that AddProductPrice added, so selecting and then
    /// deselecting one item returns the total to where it was.
    /// </summary>
    void MinusProductPrice(int priceType, float price)
    {
        if (priceType == 0)
        {
            coinAmount -= Mathf.RoundToInt(price);
        }
        else if (priceType == 1)
        {
            diamondAmount -= Mathf.RoundToInt(price);
        }
    }

    DressupBought CreateItem()
    {
        var item = Instantiate(m_PrefabItem);
        // Parenting with worldPositionStays false keeps the prefab's local layout inside the
        // scroll content; the item is then activated and wired to OnProductChanged.
        item.transform.SetParent(m_ScrollView.content.transform, false);
        item.gameObject.SetActive(true);
        item.onProductChanged = OnProductChanged;
        return item;
    }

    /// <summary>
    /// 展示列表中的商品被选中或者取消时的改变逻辑
    /// </summary>
    public void OnProductChanged(AvatarType type, int tableId, AvatarOperation op)
    {
        switch (type)
        {
            case AvatarType.Clothes:
                // Selecting clothes reloads them by id and adds their price; deselecting subtracts
                // the price only when the id matches the current clothes. A 100-coin piece goes
                // from 100 to 0 on deselect and back to 100 on reselect.
                if (op == AvatarOperation.Buy)
                {
                    clothes = TableManager.GetAvatarClothesByID(tableId);
                    if (clothes != null)
                    {
                        AddProductPrice(clothes.priceType, clothes.price);
                        flagClothes = true;
                    }
                }
                else
                {
                    if (clothes != null && clothes.id == tableId)
                    {
                        MinusProductPrice(clothes.priceType, clothes.price);
                        flagClothes = false;
                    }
                }
                break;
            case AvatarType.Adornment:
                // An adornment that is not in the list is fetched from TableManager and appended,
                // so OnBuyAll considers it.
                var target = adornments.Find((TableAvatarAdornment item) => { return item.id == tableId; });
                if(target == null)
                {
                    target = TableManager.GetAvatarAdornmentByID(tableId);
                    adornments.Add(target);
                }
                if (target != null)
                {
                    if (op == AvatarOperation.Buy)
                    {
                        AddProductPrice(target.priceType, target.price);
                    }
                    else
                    {
                        MinusProductPrice(target.priceType, target.price);
                    }
                    // The flag follows the last operation for this id.
                    if (flagAdornments.ContainsKey(tableId))
                    {
                        flagAdornments[tableId] = op == AvatarOperation.Buy;
                    }
                    else
                    {
                        flagAdornments.Add(tableId, op == AvatarOperation.Buy);
                    }
                }
                break;
            case AvatarType.HairStyle:
                if(op == AvatarOperation.Buy)
                {
                    hair = TableManager.GetAvatarHairStyleByID(tableId);
                    if(hair != null)
                    {
                        AddProductPrice(hair.priceType, hair.price);
                        flagHair = true;
                    }
                }
                else
                {
                    if(hair != null && hair.id == tableId)
                    {
                        MinusProductPrice(hair.priceType, hair.price);
                        flagHair = false;
                    }
                }
                break;
        }
        // The controller is told after the local totals change, and RefreshUI then shows the new
        // totals and its BuyCount.
        Controller.OnProductChanged(type, tableId, op);
        RefreshUI();
    }

    /// <summary>
    /// 展示列表所有物品购买功能
    /// </summary>
    public bool OnBuyAll()
    {
        var currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        // Diamonds are checked before coins; either shortfall returns false before anything is
        // spent.
        if(currency.diamonds < diamondAmount)
        {
            Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/store", null, StoreProductType.Diamond);
            return false;
        }
        if(currency.coins < coinAmount)
        {
            Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.common_tips_needcoin, EnumTextKey.common_ok);
            return false;
        }
        var diamondBefore = currency.diamonds;
        var coinBefore = currency.coins;
        int cloth = 0;
        int hairStyle = 0;
        var adorn = new List<int>();

        // Only positive totals are charged.
        if (diamondAmount > 0)
        {
            Singleton<DiamondManager>.Instance.CostDiamond(diamondAmount, "dressup_all");
        }
        if (coinAmount > 0)
        {
            Singleton<CoinManager>.Instance.CostCoin(coinAmount, "dressup_all");
        }
        var avatar = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
        var csownedBefore = new List<int>(avatar.csowned);
        var hsownedBefore = new List<int>(avatar.hsowned);
        var asownedBefore = new List<int>(avatar.asowned);
        // Included clothes become worn; they join the owned list if missing, and only newly owned
        // ids are logged.
        if (clothes != null && flagClothes)
        {
            avatar.clothes = clothes.id;
            if (!avatar.csowned.Contains(clothes.id))
            {
                avatar.csowned.Add(clothes.id);
                cloth = clothes.id;
                avatar.IsDirty = true;
            }
        }
        if (hair != null && flagHair)
        {
            avatar.hair = hair.id;
            if (!avatar.hsowned.Contains(hair.id))
            {
                avatar.hsowned.Add(hair.id);
                hairStyle = hair.id;
                avatar.IsDirty = true;
            }
        }
        // temp collects every adornment that was not explicitly deselected and replaces the worn
        // list wholesale: adornments [4,7] with flags {7: false} leave worn [4].
        var temp = new List<int>();
        for (int i = 0; i < adornments.Count; ++i)
        {
            if (!flagAdornments.ContainsKey(adornments[i].id) || flagAdornments[adornments[i].id])
            {
                temp.Add(adornments[i].id);
                if (!avatar.asowned.Contains(adornments[i].id))
                {
                    avatar.asowned.Add(adornments[i].id);
                    adorn.Add(adornments[i].id);
                    avatar.IsDirty = true;
                }
            }
        }
        avatar.adorns = temp;
        // Logs the worn outfit, then the purchase with the before-snapshots and the charged
        // totals.
        Singleton<LogMan>.Instance.AvataWearRecord(avatar.clothes, avatar.hair, avatar.adorns);
        Singleton<LogMan>.Instance.AvataBuyRecord("buy_all", cloth, hairStyle, adorn, csownedBefore, hsownedBefore, asownedBefore, diamondBefore, coinBefore, diamondAmount, coinAmount);
        return true;
    }
}
