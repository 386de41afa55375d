/*
 * Fills an upgrade detail panel for one UpgradeData. It shows either a locked view with the unlock
 * level, or a normal view with title, image, buy costs and a set of UpgradeProgress bars. The
 * parent UpgradeController supplies stored levels and per-level table rows, and it receives the
 * buy click together with the next level's recommend order. The image sprite comes from a map
 * atlas that Start loads asynchronously, and SetImage remembers the requested name so the load
 * callback can apply it if Refresh ran first. SetProgress fills bars with the item's own changing
 * properties, then, for cook upgrades, with those of linked cooks and foods, and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObviLia.Storage;
using UnityEngine.Assertions;
using UnityEngine.U2D;

public class UpgradeDetailController : MonoBehaviour
{
    public Text m_TitleText;
    public Image m_Image;
    public UpgradeProgress[] m_Progresses;
    public Text m_NextText;
    public GameObject m_BuyObject;
    public GameObject m_BuyCoinObject;
    public GameObject m_BuyDiamondObject;
    public Text m_BuyCoinsText;
    public Text m_BuyDiamondText;
    public Button m_BuyButton;

    public GameObject m_NormalNode;
    public GameObject m_LockNode;
    public Text m_LockTitleText;
    public Text m_LockDesText;

    private UpgradeController m_UpgradeController;
    private SpriteAtlas m_MapAtlas;
    /// <summary>
    /// Last image name requested by SetImage, kept so the atlas callback can apply it once the
    /// atlas arrives.
    /// </summary>
    private string imageName;

    /// <summary>
    /// Recommend order of the next level, set by Refresh below max level and handed to the parent
    /// on buy; at max level it keeps its old value while the buy button is hidden.
    /// </summary>
    private int m_WaitCompleteRecommend;

    /// <summary>
    /// Must run before Refresh or OnBuy, since both call into the parent controller.
    /// </summary>
    public void SetParent(UpgradeController parent)
    {
        m_UpgradeController = parent;
    }

    public void Awake()
    {
        m_BuyButton.onClick.AddListener(OnBuy);
    }

    void Start()
    {
        LoadAtlas();
    }

    private void OnDestroy()
    {
        if (m_MapAtlas != null)
        {
            m_MapAtlas = null;
        }
    }

    public void OnBuy()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        m_UpgradeController.OnBuy(m_WaitCompleteRecommend);
    }


    private void LoadAtlas()
    {
        // Without a current map no atlas is requested and the image stays unset.
        if (Singleton<MainDataManager>.Instance.CurrentMap == null) return;
        ResourceManager.LoadAtlas(Singleton<MainDataManager>.Instance.CurrentMap.upgradeAtlas,
            Singleton<MainDataManager>.Instance.CurrentMap.upgradeGroup,
         (atlas) =>
         {
             // The load may finish after this panel is destroyed; Unity's overloaded null
             // comparison on this catches that.
             if (this != null && gameObject != null)
             {
                 m_MapAtlas = atlas;
                 // Refresh may already have asked for an image before the atlas existed; apply it
                 // now.
                 if (!string.IsNullOrEmpty(imageName))
                 {
                     SetImage(imageName);
                 }
             }
         });
    }

    private void SetImage(string image)
    {
        // The name is stored even when the atlas is not loaded yet, so the callback can retry it.
        imageName = image;
        if (m_MapAtlas != null)
        {
            m_Image.sprite = m_MapAtlas.GetSprite(image);
            // Sizes the image to the sprite's own pixel rect; a missing sprite leaves the previous
            // size.
            if (m_Image.sprite != null)
                m_Image.rectTransform.sizeDelta = new Vector2(m_Image.sprite.rect.width,m_Image.sprite.rect.height);
        }
    }

    public void Refresh(UpgradeData upgradeData, bool isLock)
    {
        m_NormalNode.SetActive(!isLock);
        m_LockNode.SetActive(isLock);

        if (!isLock)
        {
            // Level comes from saved storage, and the current row is the table row for that level.
            var level = m_UpgradeController.GetCurrentLevel(upgradeData.m_Type, upgradeData.m_TargetId);
            var levelMax = upgradeData.m_MaxLevel;
            m_TitleText.text = upgradeData.m_Name;
            var current = m_UpgradeController.GetLevelData(upgradeData.m_ItemId, level);
            TableUpgrade next = null;

            // The level-1 and max-level rows bound the range that every progress bar measures
            // against.
            var minUpgrade = m_UpgradeController.GetLevelData(upgradeData.m_ItemId, 1);
            var maxUpgrade = m_UpgradeController.GetLevelData(upgradeData.m_ItemId, levelMax);

            SetImage(current.Image);

            // At max level there is no next row, so buy controls hide and next stays null, which
            // the bars treat as maxed.
            if (level == levelMax)
            {
                m_BuyButton.gameObject.SetActive(false);
                m_BuyObject.SetActive(false);
            }
            else
            {
                m_BuyObject.SetActive(true);
                m_BuyButton.gameObject.SetActive(true);

                next = m_UpgradeController.GetLevelData(upgradeData.m_ItemId, level + 1);

                // The price shown is the current level's cost. Each currency widget shows only for
                // a positive cost, e.g. costCoin 500 with costDiamond 0 shows only the coin
                // widget.
                var costCoins = current.costCoin;
                var costDiamonds = current.costDiamond;
                m_BuyCoinObject.SetActive(costCoins > 0);
                m_BuyDiamondObject.SetActive(costDiamonds > 0);
                m_BuyCoinsText.text = costCoins.ToString();
                m_BuyDiamondText.text = costDiamonds.ToString();

                m_WaitCompleteRecommend = next.recommendOrder;
            }
            SetProgress(current, next, minUpgrade, maxUpgrade);
        }
        else
        {
            m_LockTitleText.text = upgradeData.m_Name;
            // Formats the localized unlock text with the display form of the unlock level.
            m_LockDesText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_upgrade_unlock),
                Utils.GetLevelDisplay(upgradeData.m_UnlockLevel));

        }

    }

    /// <summary>
    /// Bars fill in order: the item's own changed properties, then linked cooks, then linked foods,
    /// and leftover bars are hidden. Example: with 4 bars, 2 own properties and one linked cook
    /// with 3 properties, bars 0–1 show the item, bars 2–3 show the cook's first two, and the
    /// cook's third is dropped.
    /// </summary>
    private void SetProgress(TableUpgrade currentUpgrade, TableUpgrade nextUpgrade, TableUpgrade minUpgrade, TableUpgrade maxUpgrade)
    {
        var itemIdx = 0;

        var upgradeItems = GetUpgradeItems(currentUpgrade, nextUpgrade);
        for (itemIdx = 0; itemIdx < upgradeItems.Count && itemIdx < m_Progresses.Length; itemIdx++)
        {
            m_Progresses[itemIdx].Show(currentUpgrade, nextUpgrade, minUpgrade, maxUpgrade, upgradeItems[itemIdx]);
        }

        // Linked bars are added only for Cook-type upgrades, while bars remain and both range rows
        // exist.
        if (itemIdx < m_Progresses.Length && currentUpgrade.type == (int)UpgradeType.Cook && minUpgrade != null && maxUpgrade != null)
        {
            if (currentUpgrade.targetCooks != null && currentUpgrade.targetCooks.Length > 0)
            {
                for (int i = 0; i < currentUpgrade.targetCooks.Length && itemIdx < m_Progresses.Length; i++)
                {
                    var targetId = currentUpgrade.targetCooks[i];

                    // Linked targets are looked up at this item's current, min and max level
                    // numbers, not at levels of their own.
                    itemIdx = ShowLinkedUpgrade(targetId, itemIdx, currentUpgrade.Level, minUpgrade.Level, maxUpgrade.Level, UpgradeType.Cook);
                }
            }
            if (currentUpgrade.targetFoods != null && currentUpgrade.targetFoods.Length > 0)
            {
                for (int i = 0; i < currentUpgrade.targetFoods.Length && itemIdx < m_Progresses.Length; i++)
                {
                    var targetId = currentUpgrade.targetFoods[i];
                    itemIdx = ShowLinkedUpgrade(targetId, itemIdx, currentUpgrade.Level, minUpgrade.Level, maxUpgrade.Level, UpgradeType.Food);
                }
            }
        }

        for (int i = itemIdx; i < m_Progresses.Length; i++)
        {
            m_Progresses[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Looks up the linked target's rows by type and target id. If the current, min or max row is
    /// missing it shows nothing and returns idx unchanged, while a missing next row is allowed. It
    /// returns the next free bar index.
    /// </summary>
    private int ShowLinkedUpgrade(int targetId, int idx,int currentLevel, int minLevel, int maxLevel, UpgradeType type)
    {
        var current = m_UpgradeController.GetLevelDataByTargetId(targetId, currentLevel, type);
        if (current == null) return idx;
        var next = m_UpgradeController.GetLevelDataByTargetId(targetId, currentLevel + 1, type);
        var minUpgrade = m_UpgradeController.GetLevelDataByTargetId(targetId, minLevel, type);
        if (minUpgrade == null) return idx;
        var maxUpgrade = m_UpgradeController.GetLevelDataByTargetId(targetId, maxLevel, type);
        if (maxUpgrade == null) return idx;
        var upgradeItems = GetUpgradeItems(current, next);
        for (int i = 0; i < upgradeItems.Count && idx < m_Progresses.Length; i++)
        {
            m_Progresses[idx++].Show(current, next, minUpgrade, maxUpgrade, upgradeItems[i]);
        }
        return idx;
    }

    /// <summary>
    /// Lists each property that is positive at the current level and either changes at the next
    /// level or has no next level, in a fixed order: CookTime, Capacity, OutPutNum, Coin, BurnTime.
    /// Example: cookTime 10→8 with capacity 5→5 gives only CookTime, while at max level every
    /// positive property is listed.
    /// </summary>
    private List<UpgradePropertyType> GetUpgradeItems(TableUpgrade currentUpgrade,TableUpgrade nextUpgrade)
    {
        var ret = new List<UpgradePropertyType>();
        if (currentUpgrade.cookTime > 0)
        {
            if (nextUpgrade == null || currentUpgrade.cookTime != nextUpgrade.cookTime)
            {
                ret.Add(UpgradePropertyType.CookTime);
            }
        }
        if (currentUpgrade.capacity > 0)
        {
            if (nextUpgrade == null || currentUpgrade.capacity != nextUpgrade.capacity)
            {
                ret.Add(UpgradePropertyType.Capacity);
            }
        }
        if (currentUpgrade.outputCount > 0)
        {
            if (nextUpgrade == null || currentUpgrade.outputCount != nextUpgrade.outputCount)
            {
                ret.Add(UpgradePropertyType.OutPutNum);
            }
        }
        if (currentUpgrade.foodPrice > 0)
        {
            if (nextUpgrade == null || currentUpgrade.foodPrice != nextUpgrade.foodPrice)
            {
                ret.Add(UpgradePropertyType.Coin);
            }
        }
        if (currentUpgrade.burnTime > 0)
        {
            if (nextUpgrade == null || currentUpgrade.burnTime != nextUpgrade.burnTime)
            {
                ret.Add(UpgradePropertyType.BurnTime);
            }
        }
        return ret;
    }
}
