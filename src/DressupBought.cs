/*
 * List entry for one product that was picked but not yet owned, shown in the purchase panel. Each
 * public Show overload builds the skill text and passes type, id, name, price and icon to a
 * private Show, which marks the entry selected and fills the visuals. Clicking toggles the
 * selection and reports type, id and an operation through onProductChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 玩家购买商品后， 出现在选择列表的组件
/// </summary>
public class DressupBought : MonoBehaviour
{
    public DressupProductButton m_BuyButton;
    public Image m_IconImage;
    public Text m_SkillText;
    public Text m_NameText;

    public GameObject m_SelectedObject;
    public Action<AvatarType, int, AvatarOperation> onProductChanged;

    private AvatarType m_Type;
    private int m_TableId;

    public bool Selected
    {
        get { return m_SelectedObject.activeSelf; }
        set { m_SelectedObject.SetActive(value); }
    }

    public void Show(TableAvatarClothes table, Sprite icon)
    {
        // The localized description is a format string that gets filled with skillValue.
        var skill = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(table.desc), table.skillValue);
        Show(AvatarType.Clothes, table.id, table.name, table.price, table.priceType, skill, icon);
    }

    public void Show(TableAvatarAdornment table, Sprite icon)
    {
        var skill = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(table.desc), table.skillValue);
        Show(AvatarType.Adornment, table.id, table.name, table.price, table.priceType, skill, icon);
    }

    public void Show(TableAvatarHairStyle table, Sprite icon)
    {
        var skill = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(table.desc), table.skillValue);
        Show(AvatarType.HairStyle, table.id, table.name, table.price, table.priceType, skill, icon);
    }

    void Show(AvatarType type, int tableId, string productName, float price, int priceType, string skill, Sprite icon)
    {
        m_Type = type;
        m_TableId = tableId;
        // New entries start selected.
        Selected = true;
        SetPrice(price, priceType);
        m_IconImage.sprite = icon;
        m_NameText.text = Singleton<LanguageManager>.Instance.GetStringByKey(productName);
        m_SkillText.text = skill;
    }

    void SetPrice(float price, int type)
    {
        // A price type of 1 shows the diamond icon; any other value shows the coin icon.
        bool isDiamond = type == 1;
        m_BuyButton.SetPrice(price, isDiamond);
    }

    /// <summary>
    /// 切换列表里组件的选中状态
    /// </summary>
    public void OnSelectChanged()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        Selected = !Selected;
        if(onProductChanged != null)
        {
            // The operation is cast from 0 when the entry is now selected and from 1 when it is
            // not.
            onProductChanged(m_Type, m_TableId, (AvatarOperation)(Selected ? 0 : 1));
        }
    }
}
