/*
 * One row of an upgrade list, showing the item's name on normal, selected and lock buttons, level
 * pips, and new, recommend or check markers. Show reads the stored level from the parent
 * UpgradeController and calls Refresh. Refresh may clear the parent's recommend state, and when
 * its row is the parent's selected row it hands itself back to SelectItem. Clicks also go to
 * SelectItem, while Selected and UnSelected swap which button is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeItemController : MonoBehaviour
{
    public Button m_NormalButton;
    public Button m_SelectButton;
    public Button m_LockButton;
    public UpgradeButtonPoint[] m_UpgradeButtonPoints;
    public GameObject m_NewNode;
    public GameObject m_RecommendNode;
    public UpgradeItemCheck m_CheckNode;

    private UpgradeController m_UpgradeController;
    private UpgradeData m_UpgradeData;
    private bool m_IsLock;
    /// <summary>
    /// Starts at 1 until Show reads the stored level.
    /// </summary>
    private int m_CurrentLevel = 1;       //当前等级
    /// <summary>
    /// Compared with the parent's selected row at the end of Refresh.
    /// </summary>
    private int m_Row = 0;

    public UpgradeData GetUpgradeData()
    {
        return m_UpgradeData;
    }

    public int GetCurrentLevel()
    {
        return m_CurrentLevel;
    }

    public void SetParent(UpgradeController parent)
    {
        m_UpgradeController = parent;
    }

    public int GetRow()
    {
        return m_Row;
    }

    void Start()
    {
        // The select button gets no listener here.
        m_NormalButton.onClick.AddListener(OnNormalButtonClick);
        m_LockButton.onClick.AddListener(OnLockButtonClick);
    }

    public void Show(UpgradeData upgradeData, bool isLock, int row, bool isLevelMax = false)
    {
        m_UpgradeData = upgradeData;
        m_IsLock = isLock;
        m_Row = row;

        m_CurrentLevel = m_UpgradeController.GetCurrentLevel(m_UpgradeData.m_Type, m_UpgradeData.m_TargetId);
        var tableData = m_UpgradeController.GetLevelData(upgradeData.m_ItemId, m_CurrentLevel);

        m_NormalButton.gameObject.SetActive(!m_IsLock);
        m_SelectButton.gameObject.SetActive(false);
        m_LockButton.gameObject.SetActive(m_IsLock);

        UIUtils.SetButtonText(m_NormalButton, tableData.Name);
        // All three buttons carry the same name, so the text is right whichever button is visible.
        UIUtils.SetButtonText(m_SelectButton, tableData.Name);
        UIUtils.SetButtonText(m_LockButton, tableData.Name);

        Refresh(isLevelMax);
    }

    /// <summary>
    /// Shows m_MaxLevel − 1 pips, one per possible upgrade, and fills pip i once the current level
    /// exceeds i + 1. Example: with max 4 and level 3, pips 0–2 are visible, pips 0 and 1 are
    /// upgraded, pip 2 is not, and further pips are hidden.
    /// </summary>
    private void RefreshButtonPoints()
    {
        for (int i = 0; i < m_UpgradeButtonPoints.Length; i++)
        {
            if (i < m_UpgradeData.m_MaxLevel - 1)
            {
                m_UpgradeButtonPoints[i].gameObject.SetActive(true);

                if (m_IsLock)
                {
                    m_UpgradeButtonPoints[i].SetLock();
                }
                else if (m_CurrentLevel - 1 > i)
                {
                    m_UpgradeButtonPoints[i].SetUpgrade();
                }
                else
                {
                    m_UpgradeButtonPoints[i].SetNotUpgrade();
                }
            }
            else
            {
                m_UpgradeButtonPoints[i].gameObject.SetActive(false);
            }
        }
    }

    private void RefreshNewNode()
    {
        var isNew = Singleton<BackgroundDataManager>.Instance.IsNewUpgrade(m_UpgradeController.m_StorageMap.mapId, m_UpgradeData.m_ItemId);
        // The new marker gives way to the recommend marker, so the recommend node must be set
        // before this runs.
        m_NewNode.SetActive(!m_IsLock && isNew && !m_RecommendNode.activeSelf);
    }

    public void Refresh(bool isLevelMax = false, bool canJump = true)
    {
        RefreshButtonPoints();

        if (!m_IsLock)
        {
            if (m_CurrentLevel < m_UpgradeData.m_MaxLevel)
            {
                // The row counts as recommended when any of its levels carries the parent's
                // current recommend order.
                var isRecommend = m_UpgradeData.IsContainRecommend(m_UpgradeController.m_CurrentRecommend);
                m_RecommendNode.SetActive(isRecommend);
                m_CheckNode.SetVisible(false);
                RefreshNewNode();
            }
            else
            {
                m_RecommendNode.SetActive(false);
                m_NewNode.SetActive(false);
                // isLevelMax picks the opening animation for a level just maxed, instead of the
                // already-open state.
                if (isLevelMax)
                {
                    m_CheckNode.SetVisible(true);
                    m_CheckNode.ShowOpen();
                }
                else
                {
                    m_CheckNode.SetVisible(true);
                    m_CheckNode.ShowOpened();
                }
            }
        }
        else
        {
            // A locked row holding the current recommendation resets the parent's recommend order
            // and empties m_CanRecommend.
            if (m_UpgradeData.IsContainRecommend(m_UpgradeController.m_CurrentRecommend))
            {
                m_UpgradeController.m_CurrentRecommend = 0;
                m_UpgradeController.m_CanRecommend.Clear();
            }
            m_RecommendNode.SetActive(false);
            m_NewNode.SetActive(false);
            m_CheckNode.SetVisible(false);
        }

        // Passes this row back to SelectItem when it is the parent's selected row.
        if (m_Row == m_UpgradeController.GetSelectRow())
        {
            m_UpgradeController.SelectItem(this, m_IsLock);
        }
    }

    public void Selected()
    {
        if (!m_IsLock)
        {
            // Selecting an unlocked row marks its new-upgrade flag read for this map in storage
            // and hides the new marker.
            Singleton<BackgroundDataManager>.Instance.SetNewUpgradeRead(m_UpgradeController.m_StorageMap.mapId, m_UpgradeData.m_ItemId);  //设置新研发是否显示点
            m_NewNode.SetActive(false);
            m_NormalButton.gameObject.SetActive(false);
            m_SelectButton.gameObject.SetActive(true);
            m_LockButton.gameObject.SetActive(false);
        }
        else
        {
            // Locked rows keep only the lock button visible, whether selected or not.
            m_NormalButton.gameObject.SetActive(false);
            m_SelectButton.gameObject.SetActive(false);
            m_LockButton.gameObject.SetActive(true);
        }
    }

    public void UnSelected()
    {
        if (!m_IsLock)
        {
            m_NormalButton.gameObject.SetActive(true);
            m_SelectButton.gameObject.SetActive(false);
            m_LockButton.gameObject.SetActive(false);
        }
        else
        {
            m_NormalButton.gameObject.SetActive(false);
            m_SelectButton.gameObject.SetActive(false);
            m_LockButton.gameObject.SetActive(true);
        }
    }

    public void OnNormalButtonClick()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        m_UpgradeController.SelectItem(this, m_IsLock);
    }

    public void OnLockButtonClick()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        // Locked rows can be selected too; the parent receives the lock state with the row.
        m_UpgradeController.SelectItem(this, m_IsLock);
    }
}
