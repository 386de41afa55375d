/*
 * Draws one level slot of the choose list. Init works out from storage whether the level is
 * locked, and then picks either the unlock or the complete sub-controller to show it. It registers
 * itself with LevelChooseController when it matches the animated current or next level. The
 * animation-end methods forward to that controller. OnOpenGiftAnimationEnd also marks the gift as
 * taken in storage and grants the bonus diamonds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.U2D;

public class LevelChooseItem : MonoBehaviour
{
    public Action<TableLevel> onLevelClicked;

    public GameObject m_Lock;

    public LevelChooseItemCompleteController m_Complete;

    public LevelChooseItemUnlockController m_Unlock;

    public LevelChooseItemGiftController m_Gift;

    [HideInInspector]
    public LevelChooseController m_MainController;

    /// <summary>
    /// True when the level has a diamond bonus and its stored gift value is not 1. A level with no
    /// stored record counts as unclaimed.
    /// </summary>
    public bool m_NeedClaim;

    private StorageLevel m_CurrentStorage;
    private TableLevel table;
    private LevelChooseItemSubController m_CurrentSubController;
    /// <summary>
    /// The lock state is the lock object's active flag, so reading it reflects the last value
    /// written.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            return m_Lock.activeSelf;
        }
        set
        {
            m_Lock.SetActive(value);
        }
    }

    public void SetSortingOrder(int order)
    {
        if(m_CurrentSubController != null)
        {
            m_CurrentSubController.SetEffectSortOrder(order);
        }
    } 
    /// <summary>
    /// Each call first resets the gift flag and hides both sub-controllers, so a pooled item
    /// carries no state over from its previous level.
    /// </summary>
    public void Init(TableLevel table, bool isShowCurrentAnimation, int currntLevel, bool isShowNextAnimation, int nextLevel, bool isDefault)
    {
        this.table = table;
        m_CurrentStorage = null;
        if (m_Gift != null) m_Gift.m_NeedShowOpen = false;
        m_Complete.SetVisible(false, string.Empty, 1);
        m_Unlock.SetVisible(false, string.Empty, 1);

        StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(table.mapId);
        // check whether locked
        StorageLevel storage = null;
        if (storageMap != null)
        {
            storage = storageMap.GetLevel(table.id);
        }
        // A level with no stored record, other than the default first one, is unlocked only if
        // level id minus one exists in the table and has at least one stored star. For example,
        // 105 opens when 104 has 2 stars.
        if (storage == null && !isDefault)
        {
            // check if the pre level has stars
            int preLevelId = table.id - 1;
            StorageLevel preLevel = storageMap != null ? storageMap.GetLevel(preLevelId) : null;
            TableLevel preTable = null;
            MapTableManager man = Singleton<MainDataManager>.Instance.GetMapTableManByMapId(table.mapId);
            if (man != null)
            {
                preTable = man.GetLevelByID(preLevelId);
            }

            if (preLevel != null && preTable != null && preLevel.star > 0)
            {
                IsLocked = false;
            }
            else
            {
                IsLocked = true;
            }
        }
        else
        {
            IsLocked = false;
        }


        string anim = string.Empty;
        float progress = 1.0f;

        if (!IsLocked)
        {            
            int star = 0;
            bool isClaimed = false;
            if (storage != null)
            {
                star = storage.star;
                // The gift is treated as not yet taken unless it is exactly 1.
                isClaimed = (storage.gift != 1);
                m_CurrentStorage = storage;
                m_NeedClaim = isClaimed && (table.bonusDiamond > 0);
            }
            else
            {
                m_NeedClaim = table.bonusDiamond > 0;
            }
            if (star == 0)
            {
                m_CurrentSubController = m_Unlock;
                // The level about to be unlocked is kept locked and handed to the controller.
                // ShowUnlockAnimation later unlocks it, so the block at the end of Init skips it
                // for now.
                if (isShowNextAnimation == true && nextLevel == table.id)
                {
                    IsLocked = true;
                    m_MainController.SetNextAnimationItem(this);                   
                }
                else
                {                  
                    anim = m_CurrentSubController.m_AnimationName;
                    progress = 0.0f;
                    m_CurrentSubController.SetGiftNodeVisible(m_NeedClaim);                  
                }
                m_CurrentSubController.SetIsComplete(false);
            }
            else
            {
                m_CurrentSubController = m_Complete;
                m_CurrentSubController.SetStar(star);
                // For the level just completed with a new star, the item only registers itself and
                // sets the controller's animation flag. It is then marked incomplete, so that the
                // completion animation can play.
                if (isShowCurrentAnimation == true && currntLevel == table.id)
                {
                    m_MainController.SetCurrentAnimationItem(this);                 
                    m_MainController.SetIsPlayAnimation();
                    m_CurrentSubController.SetGiftNodeVisible(m_NeedClaim);
                    m_CurrentSubController.PlayStarEffect = true;
                    m_CurrentSubController.SetIsComplete(false);
                }
                else
                {
                    m_CurrentSubController.PlayStarEffect = false;
                    anim = m_CurrentSubController.m_AnimationName;
                    progress = 1.0f;
                    m_CurrentSubController.SetIsComplete(true);
                    m_CurrentSubController.SetGiftNodeVisible(m_NeedClaim);

                    if (m_NeedClaim == true)
                    {
                        // A finished level with an unclaimed bonus only flags the gift widget. No
                        // claim animation is started here.
                        SetNeedClain();
                    }
                }
            } 

        }

        // Locked items keep both sub-controllers hidden, and the VIP flag below is still applied
        // to the chosen one.
        if (m_CurrentSubController != null && !IsLocked)
        {
            m_CurrentSubController.SetVisible(true, anim, progress);
            m_CurrentSubController.SetLevelText(table.id);
            m_CurrentSubController.m_ChooseItem = this;
        }

        if (m_Gift != null)
        {
            m_Gift.m_ChooseItem = this;
        }

        if(m_CurrentSubController != null)
        {
            //check VIP customer
            bool isVIP = Singleton<VipCustomerManager>.Instance.IsActive(table.mapId, table.id);
            m_CurrentSubController.SetVipNodeVisible(isVIP);
        }

    }

    /// <summary>
    /// Switches to the unlock view with an empty animation name and full progress, then clears the
    /// lock and plays the unlock sound.
    /// </summary>
    public void ShowUnlockAnimation()
    {
        m_CurrentSubController = m_Unlock;
        m_CurrentSubController.SetGiftNodeVisible(m_NeedClaim);
        m_CurrentSubController.SetVisible(true, string.Empty, 1.0f);
        m_CurrentSubController.SetLevelText(table.id);
        m_CurrentSubController.m_ChooseItem = this;
        IsLocked = false;
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelUnlock);
    }

    public void ShowClaimAnimation()
    {
        if (m_Gift != null)
        {
            m_Gift.ShowOpenGiftBox();
        }
    }

    public void SetNeedClain()
    {
        if (m_Gift != null)
        {
            m_Gift.m_NeedShowOpen = true;
        }
    }

    public void OnItemClick()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
        // Clicks on locked items only play the sound.
        if (!IsLocked && onLevelClicked != null)
        {
            onLevelClicked(table);
        }
    }

    public void OnCompleteAnimationEnd()
    {
        m_MainController.OnCompleteAnimationEnd();
    }

    public void OnUnlockAnimationEnd()
    {
        m_MainController.OnUnlockAnimationEnd();
    }

    /// <summary>
    /// Diamonds are granted and the gift is set to 1 only when the level had a stored record.
    /// Otherwise the controller is notified but no reward is given.
    /// </summary>
    public void OnOpenGiftAnimationEnd()
    {
        m_MainController.OnOpenGiftAnimationEnd();
        if(m_CurrentStorage != null)
        {
            m_CurrentStorage.gift = 1;
            Singleton<DiamondManager>.Instance.AddDiamond(table.bonusDiamond, "level_reward");
            UIUtils.ShowRewardEffect(PropsType.Diamond, table.bonusDiamond, m_Gift.transform.position);
        }
    }

    public void HideEffect()
    {
        if(m_CurrentSubController != null)
        {
            m_CurrentSubController.HideEffect();
        }
    }
}
