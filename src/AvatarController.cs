/*
 * Runs a dress-up popup where the player tries clothes, adornments and a hairstyle on an avatar,
 * counts how many worn items are not yet owned, and hands the outfit to a buy panel. Start links
 * the display and buy panels to this controller, opens the clothes tab, then after a delay loads
 * the avatar graphic and applies the stored outfit. The fields m_ClothesBought, m_AdornmentBoughts
 * and m_HairStyleBought hold what is worn right now. OnProductChanged updates them and BuyCount,
 * and IsSelected reads them, falling back to storage until they are set. OnSave passes the outfit
 * to the buy panel, and closing logs the final choice.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Sound;

public class AvatarController : UIPopWindow
{
    public Transform m_GraphicRoot;
    /// <summary>
    /// Seconds DelayLoadGraphic waits before asking for the avatar graphic; the close button stays
    /// disabled for this wait and until the load callback runs.
    /// </summary>
    public float m_DelayDuration = 0.6f;
    public DressupBookMark m_ClothesBookMark;
    public DressupBookMark m_AdornmentBookMark;
    public DressupBookMark m_HairStyleBookMark;
    public DressupShopDisplay m_ShopDisplay;
    public DressupShopBuy m_ShopBuy;
    public UnityEngine.UI.Text m_BuyCountText;
    /// <summary>
    /// Replaced by the component on the loaded graphic in DelayLoadGraphic; the dressing helpers
    /// call into it without a null check, so they rely on that load having finished.
    /// </summary>
    public AvatarGraphic m_AvatarDressUp;

    private DressupBookMark selectedBookMark;
    /// <summary>
    /// Backing field for BuyCount: the number of worn items that are neither owned nor flagged
    /// default.
    /// </summary>
    private int buyCount;

    /// <summary>
    /// Clothes currently worn in this session; cleared on take-off and then set again by
    /// ChangeDefaultClothes.
    /// </summary>
    TableAvatarClothes m_ClothesBought;
    /// <summary>
    /// Adornments currently worn; wearing through OnProductChanged keeps at most one entry per side
    /// slot.
    /// </summary>
    List<TableAvatarAdornment> m_AdornmentBoughts = new List<TableAvatarAdornment>();
    /// <summary>
    /// Set by OnAdornDefault so that IsSelected treats an empty list as "nothing worn" instead of
    /// falling back to the stored adornments.
    /// </summary>
    bool m_AdornmentInited = false;
    TableAvatarHairStyle m_HairStyleBought;

    public int m_ClothesIndex;

    [Header("Share")]
    public GameObject m_ShareButton;
    public UnityEngine.UI.Image m_ShareBG;
    public GameObject m_ShareText;
    public GameObject m_LeftPanel;
    public GameObject m_ShareLoading;

    /// <summary>
    /// Setting deselects the old bookmark, selects the new one and opens the shop display for its
    /// type; setting null only deselects and opens nothing.
    /// </summary>
    private DressupBookMark SelectedBookMark
    {
        get
        {
            return this.selectedBookMark;
        }
        set
        {
            if (this.selectedBookMark != null)
                this.selectedBookMark.Selected = false;

            this.selectedBookMark = value;

            if (this.selectedBookMark != null)
            {
                this.selectedBookMark.Selected = true;
                this.ShowShopDisplay(this.selectedBookMark.Type);
            }
        }
    }

    /// <summary>
    /// Clamped at zero and mirrored into the count label, so decrementing from 0 leaves 0.
    /// </summary>
    public int BuyCount
    {
        get
        {
            return this.buyCount;
        }
        set
        {
            this.buyCount = Mathf.Max(value, 0);
            this.m_BuyCountText.text = this.buyCount.ToString();
        }
    }

    void Start()
    {
        // Controllers are assigned before OnAvatarClothes, because selecting a bookmark
        // immediately calls ShopDisplay.Show through the SelectedBookMark setter.
        this.m_ShopDisplay.Controller = this;
        this.m_ShopBuy.Controller = this;
        // Also initialises the label text to 0.
        this.BuyCount = 0;
        this.OnAvatarClothes();

        StartCoroutine(DelayLoadGraphic());

        StartGuide();

        m_ShareButton.SetActive(Singleton<SocialManager>.Instance.CanShare());
    }

    System.Collections.IEnumerator DelayLoadGraphic()
    {
        // Closing is blocked until the graphic is set up, so the window cannot close during the
        // delay and load.
        if (null != BtnClose)
            BtnClose.interactable = false;

        yield return new WaitForSeconds(m_DelayDuration);

        ResourceManager.LoadAvatarGraphic(delegate(GameObject obj)
        {
            // The load callback may fire after the window was closed or destroyed; `this != null`
            // uses Unity's destroyed-object equality, and in that case the loaded object is
            // destroyed instead of parented.
            if(this != null && this.gameObject != null && !m_IsClose)
            {
                if(obj != null)
                {
                    obj.transform.SetParent(m_GraphicRoot);
                    obj.transform.Reset();

                    m_AvatarDressUp       = obj.GetComponent<AvatarGraphic>();
                    // Passing false makes default clothes apply too. Hair is applied while
                    // m_AdornmentBoughts is still empty here, so it receives no exclusions; the
                    // stored adornments are loaded right after.
                    this.ChangeDefaultClothes(false);
                    this.ChangeDefaultHair();
                    this.OnAdornDefault();
                }

                if (null != BtnClose)
                    BtnClose.interactable = true;
            }
            else if(obj != null)
            {
                GameObject.Destroy(obj);
            }
        });
    }

    /// <summary>
    /// Default or already-owned clothes cost nothing; only the rest add to BuyCount.
    /// </summary>
    private bool NeedBuy(TableAvatarClothes table)
    {
        if(table.isDefault == 1 || IsOwned(table.id, AvatarType.Clothes))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Adornments have no default flag check, so only ownership exempts them.
    /// </summary>
    private bool NeedBuy(TableAvatarAdornment table)
    {
        if(IsOwned(table.id, AvatarType.Adornment))
            return false;

        return true;
    }

    private bool NeedBuy(TableAvatarHairStyle table)
    {
        if (table.isDefault == 1 || IsOwned(table.id, AvatarType.HairStyle))
        {
            return false;
        }

        return true;
    }

    private void ShowShopDisplay(AvatarType avatarType)
    {
        this.m_ShopDisplay.gameObject.SetActive(true);
        this.m_ShopBuy.gameObject.SetActive(false);

        this.m_ShopDisplay.Show(avatarType);
    }

    private void ShowShopBuy()
    {
        this.m_ShopDisplay.gameObject.SetActive(false);
        this.m_ShopBuy.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reads the three ownership lists from storage; a type outside the three cases returns false.
    /// </summary>
    public bool IsOwned(int tableId, AvatarType type)
    {
        StorageAvatar avatar = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
        bool owned = false;

        switch (type)
        {
                case AvatarType.Clothes:
                    owned = avatar.csowned.Contains(tableId);
                    break;
                case AvatarType.Adornment:
                    owned = avatar.asowned.Contains(tableId);
                    break;
                case AvatarType.HairStyle:
                    owned = avatar.hsowned.Contains(tableId);
                    break;
        }
        return owned;
    }

    /// <summary>
    /// A level of 0 or less never locks. Example: unlock level 5 with stored level 4 gives locked;
    /// level 5 gives unlocked.
    /// </summary>
    public bool IsLocked(int unlockChefLevel)
    {
        if (unlockChefLevel > 0)
        {
            int storageChefLevel = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.lv;
            return storageChefLevel < unlockChefLevel;
        }

        return false;
    }

    /// <summary>
    /// Prefers the in-session selection. Without one it uses the stored id, and when that id is 0
    /// or less the item flagged default counts as selected.
    /// </summary>
    public bool IsSelected(int tableId, AvatarType type)
    {
        bool selected = false;

        switch (type)
        {
        case AvatarType.Clothes:
            {
                if(m_ClothesBought != null)
                {
                    selected = m_ClothesBought.id == tableId;
                }
                else
                {
                    int clothesId = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.clothes;

                    if(clothesId > 0)
                    {
                        selected = clothesId == tableId;
                    }
                    else
                    {
                        TableAvatarClothes defaultTable = TableManager.GetAvatarClothesByID(tableId);
                        selected = (defaultTable != null && defaultTable.isDefault == 1);
                    }
                }
            }
            break;
        case AvatarType.Adornment:
            {
                // The list is trusted once it has entries or OnAdornDefault has run; before that
                // the stored adornment ids decide.
                if(m_AdornmentBoughts != null && (m_AdornmentBoughts.Count > 0 || m_AdornmentInited))
                {
                    selected = m_AdornmentBoughts.FindIndex(instance => instance.id == tableId) >= 0;
                }
                else
                {
                    List<int> adornsId = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.adorns;
                    if(adornsId != null && adornsId.Count > 0)
                    {
                        selected = adornsId.Contains(tableId);
                    }
                }
            }
            break;
        case AvatarType.HairStyle:
            {
                if(m_HairStyleBought != null)
                {
                    selected = m_HairStyleBought.id == tableId;
                }
                else
                {
                    int hairId = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.hair;
                    if(hairId > 0)
                    {
                        selected = hairId == tableId;
                    }
                    else
                    {
                        TableAvatarHairStyle defaultTable = TableManager.GetAvatarHairStyleByID(tableId);
                        selected = (defaultTable != null && defaultTable.isDefault == 1);
                    }
                }
            }
            break;
        }

        return selected;
    }

    /// <summary>
    /// Wear replaces the worn item of the same kind, or of the same slot for adornments. Any other
    /// operation takes the item off. BuyCount goes down for an unowned item leaving and up for an
    /// unowned item arriving.
    /// </summary>
    public void OnProductChanged(AvatarType type, int tableId, AvatarOperation op)
    {
        if(op == AvatarOperation.Wear)
        {
            if(type == AvatarType.Clothes)
            {
                if(m_ClothesBought != null)
                {
                    //同类商品已使用，当前操作为替换,ignore
                    if(m_ClothesBought.id == tableId)
                    {
                        return;
                    }
                    else //已购买，则计数减一
                    {
                        if(NeedBuy(m_ClothesBought))
                            this.BuyCount--;
                    }

                    // Clears the buy marker of the replaced item before the new one is fetched.
                    m_ShopDisplay.SetBuyFlag(m_ClothesBought.id, false);
                    m_ClothesBought = null;
                }

                m_ClothesBought = TableManager.GetAvatarClothesByID(tableId);
                this.OnClothesChanged(m_ClothesBought);

                // Example: wearing unowned shirt A over unowned shirt B gives -1 then +1, so the
                // count stays the same; wearing it over a default shirt gives +1.
                if(NeedBuy(m_ClothesBought))
                    this.BuyCount++;
                
            }
            else if(type == AvatarType.Adornment)
            {
                TableAvatarAdornment adornTable = TableManager.GetAvatarAdornmentByID(tableId);
                if(adornTable == null)
                {
                    return;
                }

                // Adornments replace per slot, so only an item in the same side slot is swapped
                // out.
                TableAvatarAdornment findTable = m_AdornmentBoughts.Find(item => item.side.slot == adornTable.side.slot);
                if(findTable != null)
                {
                    //同类商品已使用，当前操作为替换,ignore
                    if(findTable.id == tableId)
                    {
                        return;
                    }
                    else
                    {
                        if(NeedBuy(findTable))
                            this.BuyCount--;
                    }

                    m_ShopDisplay.SetBuyFlag(findTable.id, false);
                    m_AdornmentBoughts.Remove(findTable);
                }


                if(NeedBuy(adornTable))
                    this.BuyCount++;
                // Added before OnAdornmentChanged so the graphic receives the list that already
                // holds the new item.
                m_AdornmentBoughts.Add(adornTable);

                this.OnAdornmentChanged(adornTable, false);
            }
            else if(type == AvatarType.HairStyle)
            {
                if(m_HairStyleBought != null)
                {
                    //同类商品已使用，当前操作为替换,ignore
                    if(m_HairStyleBought.id == tableId)
                    {
                        return;
                    }
                    else //已购买，则计数减一
                    {
                        if(NeedBuy(m_HairStyleBought))
                            this.BuyCount--;
                    }

                    m_ShopDisplay.SetBuyFlag(m_HairStyleBought.id, false);
                    m_HairStyleBought = null;
                }

                m_HairStyleBought = TableManager.GetAvatarHairStyleByID(tableId);
                this.OnHairChanged(m_HairStyleBought);

                if(NeedBuy(m_HairStyleBought))
                    this.BuyCount++;
                
            }
        }
        else
        {
            // Clothes and hair are only taken off when the id matches what is worn, and they then
            // revert to the stored or default item; adornments are removed directly by id.
            if(type == AvatarType.Clothes)
            {
                if(m_ClothesBought != null && m_ClothesBought.id == tableId)
                {
                    if(this.NeedBuy(m_ClothesBought))
                        this.BuyCount--;
                    
                    m_ClothesBought = null;
                    this.ChangeDefaultClothes();
                }
            }
            else if(type == AvatarType.Adornment)
            {
                TableAvatarAdornment adornTable = TableManager.GetAvatarAdornmentByID(tableId);
                if(this.NeedBuy(adornTable))
                    this.BuyCount--;
                
                m_AdornmentBoughts.Remove(adornTable);
                this.OnAdornmentChanged(adornTable, true);
            }
            else if(type == AvatarType.HairStyle)
            {
                if(m_HairStyleBought != null && m_HairStyleBought.id == tableId)
                {
                    if(this.NeedBuy(m_HairStyleBought))
                        this.BuyCount--;
                    
                    m_HairStyleBought = null;
                    this.ChangeDefaultHair();
                }
            }
        }
    }

    /// <summary>
    /// With isInited true a default-flagged item is skipped; otherwise any non-null table is sent
    /// to the graphic.
    /// </summary>
    private void OnClothesChanged(TableAvatarClothes table, bool isInited = false)
    {
        if(table != null)
        {
            if(!isInited || table.isDefault != 1)
                m_AvatarDressUp.OnClothesChanged(table);
        }
    }

    /// <summary>
    /// A stored id of 0 or less selects the item whose isDefault is 1. The buy marker is only set
    /// while the clothes tab is open.
    /// </summary>
    private void ChangeDefaultClothes(bool isInited = false)
    {
        int clothesId = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.clothes;
        if (clothesId <= 0)
        {
            m_ClothesBought = TableManager.GetAvatarClothes(item => item.isDefault == 1);
        }
        else
        {
            m_ClothesBought = TableManager.GetAvatarClothesByID(clothesId);
        }
        this.OnClothesChanged(m_ClothesBought, isInited);

        if(SelectedBookMark != null && SelectedBookMark.m_AvatarType == AvatarType.Clothes)
        {
            m_ShopDisplay.SetBuyFlag(m_ClothesBought.id, true);
        }
    }

    /// <summary>
    /// Same pattern as ChangeDefaultClothes, for the hairstyle and the hair tab.
    /// </summary>
    private void ChangeDefaultHair()
    {
        int hairId = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.hair;
        if (hairId <= 0)
        {
            m_HairStyleBought = TableManager.GetAvatarHairStyle(item => item.isDefault == 1);
        }
        else
        {
            m_HairStyleBought = TableManager.GetAvatarHairStyleByID(hairId);
        }
        this.OnHairChanged(m_HairStyleBought);

        if(SelectedBookMark != null && SelectedBookMark.m_AvatarType == AvatarType.HairStyle)
        {
            m_ShopDisplay.SetBuyFlag(m_HairStyleBought.id, true);
        }
    }

    /// <summary>
    /// Rebuilds the worn list from stored ids, skipping ids with no table. The whole list goes to
    /// the graphic at once, then the inited flag is set.
    /// </summary>
    private void OnAdornDefault()
    {
        m_AdornmentBoughts.Clear();

        List<int> adornId = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.adorns;
        for(int curr = 0; curr < adornId.Count; curr++)
        {
            TableAvatarAdornment table = TableManager.GetAvatarAdornmentByID(adornId[curr]);
            if(table != null)
            {
                m_AdornmentBoughts.Add(table);
            }
        }

        m_AvatarDressUp.OnAdornmentChanged(m_AdornmentBoughts);
        m_AdornmentInited = true;
    }


    private void OnAdornmentChanged(TableAvatarAdornment table, bool isRemove)
    {
        if(table != null)
        {
            // The current hairstyle and the full worn list are passed along, so the graphic can
            // apply the item against both.
            m_AvatarDressUp.OnAdornmentChanged(table, m_HairStyleBought, isRemove, m_AdornmentBoughts);
        }
    }

    private void OnHairChanged(TableAvatarHairStyle table)
    {
        if(table != null)
        {
            // Collects the exclusion strings of every worn adornment, which the graphic uses when
            // applying the hairstyle.
            List<string> exclusions = new List<string>();
            for(int curr = 0; curr < m_AdornmentBoughts.Count; curr++)
            {
                if(m_AdornmentBoughts[curr].exclusions != null && m_AdornmentBoughts[curr].exclusions.Length > 0)
                {
                    exclusions.AddRange(m_AdornmentBoughts[curr].exclusions);
                }
            }
            m_AvatarDressUp.OnHairChanged(table, exclusions);
        }
    }

    public void OnAvatarClothes()
    {
        // Clicking the tab that is already open does nothing and plays no sound; the same guard
        // applies to the other two tabs.
        if(this.SelectedBookMark == this.m_ClothesBookMark)
            return;

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnSpecial);
        this.SelectedBookMark = this.m_ClothesBookMark;
    }

    public void OnAvatarAdornment()
    {
        if(this.SelectedBookMark == this.m_AdornmentBookMark)
            return;

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnSpecial);
        this.SelectedBookMark = this.m_AdornmentBookMark;
    }

    public void OnAvatarHairStyle()
    {
        if(this.SelectedBookMark == this.m_HairStyleBookMark)
            return;

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnSpecial);
        this.SelectedBookMark = this.m_HairStyleBookMark;
    }

    public void OnSave()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        // On true the buy panel is shown and the tab is cleared; the null assignment only
        // deselects, so the display stays hidden. On false the stored outfit is logged and the
        // window closes.
        if (this.m_ShopBuy.Save(m_ClothesBought, m_AdornmentBoughts, m_HairStyleBought))
        {
            this.m_ShopDisplay.gameObject.SetActive(false);
            this.m_ShopBuy.gameObject.SetActive(true);
            this.SelectedBookMark = null;
        }
        else
        {
            StorageAvatar avatar = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
            Singleton<LogMan>.Instance.AvataWearRecord(avatar.clothes, avatar.hair, avatar.adorns);

            this.OnBuyNone();
        }
    }

    public void OnBuyAll()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        // The window closes only when the buy panel reports success; otherwise it stays open.
        if (this.m_ShopBuy.OnBuyAll())
        {
            this.Close();
        }
    }

    public void OnBuyNone()
    {
        this.Close();
    }

    public void OnShare()
    {
        // The share button is hidden and the background, spinner and caption are shown for the
        // capture; the callback restores them before opening the share page with the texture.
        m_ShareButton.SetActive(false);

        m_ShareBG.enabled = true;
        m_ShareLoading.SetActive(true);
        m_ShareText.SetActive(true);
        ScreenShotUtility.GetScreenShotEx(m_ShareBG.GetComponent<RectTransform>(), delegate(Texture2D tex) {
            m_ShareButton.SetActive(true);
            m_ShareBG.enabled = false;
            m_ShareLoading.SetActive(false);
            m_ShareText.SetActive(false);

            Singleton<UIManager>.Instance.ShowPageOnMsgBoxNode("dress_up/Prefabs/dress_up_share", null, tex, null);
        });
    }

    /// <summary>
    /// Logs the worn selection after the base close runs; a category with nothing worn logs id 0 or
    /// an empty list.
    /// </summary>
    protected override void OnBtnClose()
    {
        base.OnBtnClose();

        int clothesId = 0;
        int hairId = 0;
        List<int> adornId = new List<int>();
        if (m_ClothesBought != null)
        {
            clothesId = m_ClothesBought.id;
        }

        if(m_HairStyleBought != null)
        {
            hairId = m_HairStyleBought.id;
        }

        if(m_AdornmentBoughts != null)
        {
            for (int i = 0; i < m_AdornmentBoughts.Count; i++)
            {
                adornId.Add(m_AdornmentBoughts[i].id);
            }
        }

        Singleton<LogMan>.Instance.AvataSelectRecord(clothesId, hairId, adornId);
    }

    void OnDestroy()
    {
        // Raised whenever this object is destroyed, whichever way the window was closed.
        EventManager.Instance.Trigger<AvataCloseEvent>().Data().Trigger();
    }
    #region guide
    /// <summary>
    /// Runs only when a guider exists, is running and is on the Avatar step. Two dialogs show in
    /// sequence, and the second one's callback stops the guide and records the step as finished.
    /// </summary>
    private void StartGuide()
    {
        if (null == SingletonOnce<UIGuider>.Instance)
            return;
        if (!SingletonOnce<UIGuider>.Instance.IsRunning)
            return;
        if (!SingletonOnce<UIGuider>.Instance.IsGuide(UIGuideStep.Avatar))
            return;
        SingletonOnce<UIGuider>.Instance.GuideWithDialog(92, 0, null, false, delegate() {

            SingletonOnce<UIGuider>.Instance.GuideWithDialog(92, 1, null, false, delegate (){

                SingletonOnce<UIGuider>.Instance.StopGuide();
                GuideUtils.FinishGuide(UIGuideStep.Avatar);
            });

        });

    }
    #endregion
}
