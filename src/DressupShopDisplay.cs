/*
 * Builds the scrolling product list for one avatar category. Show empties the scroll content and
 * the tracked list, then walks that category's table rows (clothes, adornment or hair style). For
 * each row it works out the locked, owned and selected flags, creates a product under the scroll
 * content and fills it with the row, a localized unlock message and an icon from the atlas. The
 * products list mirrors those children, so SetBuyFlag can later find a product by table id. Each
 * product reports changes through the controller's OnProductChanged.
 */
using CK.Frameworks.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class DressupShopDisplay : DressupShop
{
    public SpriteAtlas m_AvatarIcons;
    public AvatarType m_AvatarType;
    public ScrollRect m_ScrollView;
    public DressupProduct m_ProductPrefab;

    /// <summary>
    /// Filled only by CreateProduct and cleared by Show, so it holds exactly the products shown for
    /// the current category.
    /// </summary>
    private List<DressupProduct> products = new List<DressupProduct>();

    public void Show(AvatarType avatarType)
    {
        // Old children go first so a second Show call replaces the list instead of appending to
        // it.
        GameObjectVisitor.RemoveAllChildren(m_ScrollView.content.gameObject);
        products.Clear();

        m_AvatarType = avatarType;

        // An AvatarType outside these three branches leaves the list empty but still records the
        // type.
        if (avatarType == AvatarType.Clothes)
        {
            var tables = TableManager.GetAvatarClothesList();

            for (int i = 0; i < tables.Count; i++)
            {
                bool locked = IsLocked(tables[i].unlockChefLevel);
                bool owned = IsOwned(tables[i].id, avatarType);
                bool selected = Controller.IsSelected(tables[i].id, avatarType);

                var product = CreateProduct();
                var icon = m_AvatarIcons.GetSprite(tables[i].icon);
                // The unlock text is built for every row, locked or not; the product decides
                // whether to show it.
                product.Show(tables[i], locked, GetLockString(tables[i].unlockChefLevel), owned, selected, icon);
            }
        }
        else if (avatarType == AvatarType.Adornment)
        {
            var tables = TableManager.GetAvatarAdornmentList();

            for (int i = 0; i < tables.Count; i++)
            {
                bool locked = IsLocked(tables[i].unlockChefLevel);
                bool owned = IsOwned(tables[i].id, avatarType);
                bool selected = Controller.IsSelected(tables[i].id, avatarType);

                var product = CreateProduct();
                var icon = m_AvatarIcons.GetSprite(tables[i].icon);
                product.Show(tables[i], locked, GetLockString(tables[i].unlockChefLevel), owned, selected, icon);
            }
        }
        else if (avatarType == AvatarType.HairStyle)
        {
            var tables = TableManager.GetAvatarHairStyleList();

            for (int i = 0; i < tables.Count; i++)
            {
                bool locked = IsLocked(tables[i].unlockChefLevel);
                bool owned = IsOwned(tables[i].id, avatarType);
                bool selected = Controller.IsSelected(tables[i].id, avatarType);

                var product = CreateProduct();
                var icon = m_AvatarIcons.GetSprite(tables[i].icon);
                product.Show(tables[i], locked, GetLockString(tables[i].unlockChefLevel), owned, selected, icon);
            }
        }
    }

    private string GetLockString(int unlockChefLevel)
    {
        // The localized template takes the level as argument {0}; for example, a level of 5 is
        // substituted where {0} appears.
        return string.Format(LanguageManager.Instance.GetStringByKey(EnumTextKey.ui_dressup_unlock), unlockChefLevel);
    }

    public void SetBuyFlag(int tableId, bool selected)
    {
        // Only the first product with a matching table id is changed; an id not in the list
        // changes nothing.
        DressupProduct product = products.Find(instance => { return instance.m_TableId == tableId; });
        if (product != null)
        {
            product.Selected = selected;
        }
    }

    private DressupProduct CreateProduct()
    {
        DressupProduct product = Instantiate(m_ProductPrefab);
        product.onProductChanged = Controller.OnProductChanged;
        // Activated explicitly so the copy is visible even if the prefab asset is stored inactive.
        product.gameObject.SetActive(true);
        // Passing false keeps the prefab's local position and scale under the content, rather than
        // its world placement.
        product.transform.SetParent(m_ScrollView.content.transform, false);
        products.Add(product);

        return product;
    }
}
