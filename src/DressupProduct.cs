/*
 * Shop cell for one clothes, adornment or hairstyle entry. The public Show overloads pass table
 * fields to one private Show, which stores type, id and price and sets the selected, locked and
 * owned visuals. OnSelectChanged toggles the selection and reports type, id and operation through
 * onProductChanged. OnBuy asks for confirmation, and OnBuyReally spends coins or diamonds, adds
 * the id to the matching owned list in the stored avatar data, marks the cell owned and logs the
 * purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// 玩家未选中商品栏的商品可在此选中购买
/// </summary>
public class DressupProduct : MonoBehaviour
{
    public GameObject m_SelectedBg;
    public GameObject m_SelectedFlag;
    public GameObject m_LockedObject;
    public Text m_LockedText;
    public Image m_Icon;
    public Text m_SkillText;
    public Text m_OwnedText;
    public DressupProductButton m_BuyButton;

    public Action<AvatarType, int, AvatarOperation> onProductChanged;

    public AvatarType m_Type;
    public int m_TableId;
    int m_PriceType;
    int m_Price;
    /// <summary>
    /// Assigned only by the clothes and hairstyle overloads.
    /// </summary>
    bool m_IsDefault;

    public bool IsLocked
    {
        get { return m_LockedObject.activeSelf; }
        set { m_LockedObject.SetActive(value); }
    }

    public bool Selected 
    {
        get { return m_SelectedBg.activeSelf; }
        set
        {
            m_SelectedFlag.SetActive(value);
            m_SelectedBg.SetActive(value);
        }
    }

    public bool HasOwned
    {
        get { return m_OwnedText.gameObject.activeSelf; }
        set
        {
            m_OwnedText.gameObject.SetActive(value);
            m_BuyButton.gameObject.SetActive(!value);
        }
    }

    public void Show(TableAvatarClothes table, bool isLocked, string lockText, bool isOwned, bool selected, Sprite icon)
    {
        // An isDefault value of 1 marks a default item, which always shows as owned and cannot be
        // deselected while it is selected.
        m_IsDefault = table.isDefault == 1;
        Show(AvatarType.Clothes, table.id, isLocked, lockText, isOwned, selected, table.price, table.priceType, table.desc, table.skillValue, icon);
    }

    public void Show(TableAvatarAdornment table, bool isLocked, string lockText, bool isOwned, bool selected, Sprite icon)
    {
        Show(AvatarType.Adornment, table.id, isLocked, lockText, isOwned, selected, table.price, table.priceType, table.desc, table.skillValue, icon);
    }

    public void Show(TableAvatarHairStyle table, bool isLocked, string lockText, bool isOwned, bool selected, Sprite icon)
    {
        m_IsDefault = table.isDefault == 1;
        Show(AvatarType.HairStyle, table.id, isLocked, lockText, isOwned, selected, table.price, table.priceType, table.desc, table.skillValue, icon);
    }

    void Show(
        AvatarType type,
        int tableId,
        bool isLocked,
        string lockText,
        bool isOwned,
        bool selected,
        float price,
        int priceType,
        string skill,
        int value,
        Sprite icon
        )
    {
        m_Type = type;
        m_TableId = tableId;
        Selected = selected;
        SetPrice(price, priceType);
        m_Icon.sprite = icon;
        m_SkillText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(skill), value);
        IsLocked = isLocked;
        HasOwned = isOwned || m_IsDefault;

        // A locked cell hides the skill text and the buy button, overriding what HasOwned just
        // set, and shows lockText.
        if(isLocked)
        {
            m_SkillText.gameObject.SetActive(false);
            m_BuyButton.gameObject.SetActive(false);
            SetLockedText(lockText);
        }
    }

    void SetLockedText(string lockText)
    {
        m_LockedText.text = lockText;
    }

    void SetPrice(float price, int type)
    {
        // The price is rounded for the currency checks in OnBuyReally, while the button still
        // shows the raw float. Mathf.RoundToInt sends halves to the even integer, so 2.5 costs 2
        // and 3.5 costs 4.
        m_Price = Mathf.RoundToInt(price);
        m_PriceType = type;
        bool isDiamond = type == 1;
        m_BuyButton.SetPrice(price, isDiamond);
    }

    /// <summary>
    /// 切换商品的选中状态（锁定或默认已选中的商品除外）
    /// </summary>
    public void OnSelectChanged()
    {
        if (IsLocked)
            return;
        // A default item can be selected but not deselected.
        if (m_IsDefault && Selected)
            return;
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Selected = !Selected;
        if(onProductChanged != null)
        {
            // The operation is cast from 0 when the cell is now selected and from 1 when it is
            // not.
            onProductChanged(m_Type, m_TableId, (AvatarOperation)(Selected? 0 : 1));
        }
    }

    /// <summary>
    /// 购买商品， 从本地存储读到拥有所有商品，并将在商店中的物品录入到本地存储，然后重新存储
    /// </summary>
    public void OnBuy()
    {
        // The confirm callback buys only when its argument parses to 0; a null argument does
        // nothing.
        Singleton<UIManager>.Instance.ShowMsgBoxByKey(
            EnumTextKey.key_avatar_buy_confirm,
            EnumTextKey.common_ok,
            EnumTextKey.common_cancel,
            delegate (object arg)
            {
                if (arg != null)
                {
                    int result = 0;
                    int.TryParse(arg.ToString(), out result);
                    if (result == 0)
                    {
                        OnBuyReally();
                    }
                }
            },
            true
        );
    }

    public void OnBuyReally()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        var currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
        var diamondBefore = currency.diamonds;
        var coinBefore = currency.coins;
        int cloth = 0;
        int hairStyle = 0;
        var adorn = new List<int>();
        int diamondAmount = 0;
        int coinAmount = 0;

        // A price type of 0 pays in coins, and any other value pays in diamonds. The balance is
        // checked before anything is spent, so a shortfall changes nothing: a missing-coin message
        // or the diamond store opens instead.
        if (m_PriceType == 0)
        {
            if (currency.coins < m_Price)
            {
                Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.common_tips_needcoin, EnumTextKey.common_ok);
                return;
            }
            // A zero price skips the cost call, and the log records an amount of 0.
            if(m_Price > 0)
            {
                coinAmount = m_Price;
                Singleton<CoinManager>.Instance.CostCoin(m_Price, "dressup_one");
            }
        }
        else
        {
            if(currency.diamonds < m_Price)
            {
                Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/store", null, StoreProductType.Diamond);
                return;
            }
            if(m_Price > 0)
            {
                diamondAmount = m_Price;
                Singleton<DiamondManager>.Instance.CostDiamond(m_Price, "dressup_one");
            }
        }
        var avatar = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
        // Copies of the owned lists from before the change go to the purchase log.
        var csownedBefore = new List<int>(avatar.csowned);
        var hsownedBefore = new List<int>(avatar.hsowned);
        var asownedBefore = new List<int>(avatar.asowned);
        switch (m_Type)
        {
            case AvatarType.Clothes:
                // An id that is already owned leaves storage untouched, and its logged id stays 0.
                if (!avatar.csowned.Contains(m_TableId))
                {
                    avatar.csowned.Add(m_TableId);
                    cloth = m_TableId;
                    avatar.IsDirty = true;
                }
                break;
            case AvatarType.HairStyle:
                if (!avatar.hsowned.Contains(m_TableId))
                {
                    avatar.hsowned.Add(m_TableId);
                    hairStyle = m_TableId;
                    avatar.IsDirty = true;
                }
                break;
            case AvatarType.Adornment:
                if (!avatar.asowned.Contains(m_TableId))
                {
                    avatar.asowned.Add(m_TableId);
                    adorn.Add(m_TableId);
                    avatar.IsDirty = true;
                }
                break;
        }
        HasOwned = true;
        // An unselected cell becomes selected through OnSelectChanged, so onProductChanged hears
        // about it; OnSelectChanged returns early for locked cells.
        if (!Selected)
        {
            OnSelectChanged();
        }
        else
        {
            // For a cell that is already selected, the controller's BuyCount drops by one instead;
            // the cell needs a DressupShop ancestor whose Controller is set.
            GetComponentInParent<DressupShop>().Controller.BuyCount--;
        }
        Singleton<LogMan>.Instance.AvataBuyRecord("buy_one", cloth, hairStyle, adorn, csownedBefore, hsownedBefore, asownedBefore, diamondBefore, coinBefore, diamondAmount, coinAmount);
    }
}
