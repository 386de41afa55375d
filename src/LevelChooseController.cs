/*
 * Shows the level list of the current map as rows of LevelChooseItem and opens the level-begin
 * popup when a level is clicked. RefreshLevels uses the result of the last played level to choose
 * which item plays a completion animation and which one plays an unlock animation. The item
 * callbacks then chain those animations here through m_IsPlayAnimation, which blocks closing,
 * starting and upgrading while it is set. Lines come from LevelChoosePool and are recycled on hide
 * or close. An UpgradeEvent subscription keeps the upgrade badge count current.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.U2D;

public class LevelChooseController : UIPopWindow, IEventHandler<UpgradeEvent>
{
    public SpriteAtlas m_IconAtalas;

    public Image m_IconImage;

    public Button m_UpgradeButton;

    public Text m_TitleText;

    public Text m_StarText;

    [Header("Upgrade Tip")]
    public Text m_UpgradeCountText;

    public GameObject m_UpgradeTipNode;

    [Header("")]
    public ScrollRect m_ScrollView;

    public LevelChooseLine m_PrefabLine;

    public GameObject m_PrefabSeparated;
    public GameObject m_PrefabSeparatedSp;

    /// <summary>
    /// Items registered by LevelChooseItem.Init. The current item gets the completion or claim
    /// animation. The next item stays locked until its unlock animation is played.
    /// </summary>
    private LevelChooseItem m_CurrentAnimationItem;
    private LevelChooseItem m_NextAnimationItem;
    /// <summary>
    /// Copied from the previous level result and cleared once the claim animation has been started.
    /// </summary>
    private bool m_IsNeedBonusDiamond;
    private bool m_IsPlayAnimation;
    private bool m_IsOpenByLevel;
    List<LevelChooseLine> m_Lines;

    private int canvasOrder = 0;

    /// <summary>
    /// Iterates m_Lines, which exists only after OnOpened has built it. When the parent has a
    /// Canvas, each line gets that canvas's sorting order and the value is kept in canvasOrder.
    /// </summary>
    void Start()
    {
        EventManager.Instance.Subscribe<UpgradeEvent>(this);

        Canvas tmpcanvas = gameObject.transform.parent.GetComponent<Canvas>();
        if (tmpcanvas != null)
        {
            for (int i = 0; i < m_Lines.Count; ++i)
            {
                m_Lines[i].SetSortingOrder(tmpcanvas.sortingOrder);
            }
            canvasOrder = tmpcanvas.sortingOrder;
        }
    }

    /// <summary>
    /// A non-null argument must be a bool. True means the window was opened on return from a level,
    /// and closing it then loads the Island scene.
    /// </summary>
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        if (arg != null)
        {
            m_IsOpenByLevel = (bool)arg;
        }

        m_Lines = new List<LevelChooseLine>();
        // A VIP map and level are picked only when none is set (MapId -1) and the feature is open.
        // This happens before InitMap, so the items see it through IsActive.
        if(Singleton<VipCustomerManager>.Instance.MapId == -1)
        {
            if(Singleton<VipCustomerManager>.Instance.IsOpen)
            {
                Singleton<VipCustomerManager>.Instance.RandomMapLevel();
            }
        }
        InitMap();
        StartCoroutine(WaitToStartGuide());
    }

    /// <summary>
    /// Hides the pooled effects on every close. Only a window opened from a level also recycles its
    /// lines and switches to the Island scene.
    /// </summary>
    protected override void OnClosed()
    {
        base.OnClosed();
        Singleton<LevelChoosePool>.Instance.HideEffect();
        if (m_IsOpenByLevel)
        {
            RemoveScrollviewChild();
            SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Island, null, null, IslandLoader.PreLoad, IslandLoader.OnPreLoadFinished);            
        }
    }

    public override void OnHideBack()
    {
        base.OnHideBack();
        RemoveScrollviewChild();
    }

    /// <summary>
    /// Ignores the close button while an animation is playing.
    /// </summary>
    protected override void OnBtnClose()
    {
        if (!m_IsPlayAnimation)
        {
            base.OnBtnClose();
        }
    }

    /// <summary>
    /// Ignored during animations. Builds the begin-popup data with isRestart left false and records
    /// the map and timeline as current before the "Level/Prefabs/start" window opens.
    /// </summary>
    public void OnLevelStart(TableLevel table)
    {
        if(m_IsPlayAnimation)
        {
            return;
        }

        TableMap map = TableManager.GetMapByID(table.mapId);
        TableTimeline tl = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetTimelineByID(table.id);
        LevelBeginController.LevelBeginControllerData data = new LevelBeginController.LevelBeginControllerData ();
        data.map = map;
        data.timeLine = tl;

        Singleton<MainDataManager>.Instance.CurrentMap = map;
        Singleton<MainDataManager>.Instance.CurrentTimeLine = tl;

        Singleton<UIManager>.Instance.OpenPopWindow("Level/Prefabs/start", null, data);
    }

    public void OnUpgrade()
    {
        if (m_IsPlayAnimation)
        {
            return;
        }

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal, false);
		Singleton<UIManager>.Instance.OpenPopWindow("cook_upgrade/Prefabs/upgrade", null, UpgradeController.OpenType.Normal);


    }

    private void InitMap()
    {
        TableMap map = Singleton<MainDataManager>.Instance.CurrentMap;
        m_TitleText.text = Singleton<LanguageManager>.Instance.GetStringByKey(map.name);
        if (m_IconAtalas != null)
        {
            m_IconImage.sprite = m_IconAtalas.GetSprite(map.image);
        }
        RefreshLevels();
        RefreshUpgradeTip();
    }

    /// <summary>
    /// Lines go back to the pool before the content's children are removed.
    /// </summary>
    private void RemoveScrollviewChild()
    {
        Singleton<LevelChoosePool>.Instance.Recycle();
        GameObjectVisitor.RemoveAllChildren(m_ScrollView.content.gameObject);
    }

    /// <summary>
    /// Reads and then clears the previous level result. It fills pooled lines with items in table
    /// order, inserts separators, hides unused trailing slots, writes the star total, and scrolls
    /// to a line once per component lifetime.
    /// </summary>
    private void RefreshLevels()
    {
        RemoveScrollviewChild();

        bool hasNewStar = false;
        bool hasNextLevel = false;
        int currentLevel = 0;
        int focusLevel = 0;
        int nextLevel = 0;
        // With no previous result, every flag stays false and 0. No item then matches an animation
        // id, and the focus level falls back to the newest stored level.
        if (Singleton<BackgroundDataManager>.Instance.PreLevelResult != null)
        {
            LevelResult result = Singleton<BackgroundDataManager>.Instance.PreLevelResult;
            focusLevel = result.LevelId;
            if (result.IsNewStar)
            {
                hasNewStar = true;
                currentLevel = result.LevelId;
            }
            if (result.NextLevelId > 0)
            {
                hasNextLevel = true;
                nextLevel = result.NextLevelId;
            }
            m_IsNeedBonusDiamond = result.IsNeedBonusDiamond;
            // Cleared so the same result does not animate again on a later refresh.
            Singleton<BackgroundDataManager>.Instance.PreLevelResult = null;
        }

        List<TableLevel> levels = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetLevelList();

        int lineIndex = 0;
        LevelChooseLine currentLine = null;

        m_Lines.Clear();

		int split = Singleton<Globals>.Instance.V.lvSeparate;
        for (int i = 0; i < levels.Count; i++)
        {
            // create new line
            if (currentLine == null || lineIndex >= currentLine.ItemMaxCount)
            {
                // A new line starts for the first level and whenever the current line already
                // holds ItemMaxCount items.
                currentLine = CreateLine();
                m_Lines.Add(currentLine);
                lineIndex = 0;
            }

            // The first level is passed as default, so LevelChooseItem never locks it.
            bool isDefault = i == 0;
            LevelChooseItem levelItem = currentLine.GetItem(lineIndex);
            levelItem.m_MainController = this;
            levelItem.Init(levels[i], hasNewStar, currentLevel, hasNextLevel, nextLevel, isDefault);
            levelItem.gameObject.SetActive(true);

            levelItem.onLevelClicked = OnLevelStart;

            // next item
            lineIndex++;

            if (i == 0)
            {
                // The first item is kept as the target of the first-time start guide.
                m_GuideItem = levelItem;
            }

            // A split of 0 or less adds no separators. With split 10 and 30 levels, separators
            // follow the 10th and the 20th levels but not the 30th. From level number lvSpStart
            // onward the special prefab is used.
            if(split > 0)
            {
                if((i + 1) % split == 0 && i + 1 < levels.Count)
                {
                    GameObject separated = null;

                    if(i + 1 >= Singleton<Globals>.Instance.V.lvSpStart)
                    {
                        separated = Instantiate(m_PrefabSeparatedSp);
                    }
                    else
                    {
                        separated = Instantiate(m_PrefabSeparated);
                    }

                    if (separated != null)
                    {
                        separated.SetActive(true);
                        separated.transform.SetParent(m_ScrollView.content.transform, false);
                    }
                }
            }

        }

        // set last visible flag.
        if (currentLine != null && lineIndex < currentLine.ItemMaxCount)
        {
            // With ItemMaxCount 5 and 12 levels, the third line fills slots 0 and 1, and slots 2
            // to 4 are hidden here.
            for (int i = lineIndex; i < currentLine.ItemMaxCount; ++i)
            {
                LevelChooseItem levelItem = currentLine.GetItem(i);
                levelItem.gameObject.SetActive(false);
            }
        }

        // set stars
        int totalStar = levels.Count * 3;

        // The maximum is three stars per level, so 30 levels show as "collected/90".
        StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(Singleton<MainDataManager>.Instance.CurrentMap.id);
        int starCollected = storageMap.GetTotalStar();
        m_StarText.text = string.Format("{0}/{1}",starCollected, totalStar);

        // focus to current.
        if (!m_IsFocused)
        {
            // m_IsFocused is never reset, so later refreshes in this component's lifetime keep the
            // current scroll position.
            UIUtils.ScrollRectFocusTo(m_ScrollView, m_Lines[GetFocusLine(focusLevel)].gameObject);
            m_IsFocused = true;
        }
    }



    /// <summary>
    /// Reuses a pooled line when one is available and otherwise instantiates the prefab. In both
    /// cases the line is activated and parented with its local layout kept.
    /// </summary>
    private LevelChooseLine CreateLine()
    {
        LevelChooseLine dailyQuestItem = Singleton<LevelChoosePool>.Instance.GetItemFromPool();
        if (dailyQuestItem == null)
        {
            dailyQuestItem = Instantiate(m_PrefabLine);
        }
        dailyQuestItem.gameObject.SetActive(true);
        dailyQuestItem.transform.SetParent(m_ScrollView.content.transform, false);
        return dailyQuestItem;
    }

    /// <summary>
    /// Uses the given level when it is positive and otherwise the newest stored level, then finds
    /// its index in the table list. The line is index / 5, moved back one when above 0. For
    /// example, index 12 gives 2 and then 1. A level not found gives 0.
    /// </summary>
    private int GetFocusLine(int currentLevel)
    {
        int line = 0;
        int level = 0;
        if (currentLevel > 0) // first in list is current level.
        {
            level = currentLevel;

        }
        else
        {
            StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(Singleton<MainDataManager>.Instance.CurrentMap.id);
            level = storageMap.GetNewestLevel();
        }

        List<TableLevel> levels = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetLevelList();

        for (int i = 0; i < levels.Count; i++)
        {
            if (levels[i].id == level)
            {
                line = Mathf.FloorToInt(i / 5);
				if (line > 0)
				{
					line--;
				}
                break;
            }
        }

        return line;
    }

    /// <summary>
    /// Counts the upgrades that are unlocked by the newest level, showable, below max level, and
    /// affordable with the current coins and diamonds. It shows the badge with that count.
    /// </summary>
    private void RefreshUpgradeTipEx()
    {
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        StorageMap map = storage.mapProxy.GetStorageMap(Singleton<MainDataManager>.Instance.CurrentMapId);
        int level = map.GetNewestLevel(true);

        bool needTip = false;
        int upgradeCount = 0;
        UpgradeTableData upgradeTableData = Singleton<MainDataManager>.Instance.GetUpgradeTableData(Singleton<MainDataManager>.Instance.CurrentMapId);
        foreach (var kv in upgradeTableData.GetUpgradeDic())
        {
            UpgradeData data = kv.Value;
            bool unlocked = level >= data.m_UnlockLevel;
            if(unlocked && data.m_CanShow)
            {
                int currentLevel = upgradeTableData.GetCurrentLevel(data.m_Type, data.m_TargetId);
                if (currentLevel < data.m_MaxLevel)
                {
                    TableUpgrade upgradeData = data.m_TableDatas[currentLevel];
                    int costCoins = upgradeData.costCoin;
                    int costDiamondss = upgradeData.costDiamond;
                    StorageCurrency currency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
                    if (currency.coins >= costCoins && currency.diamonds >= costDiamondss)
                    {
                        needTip = true;
                        upgradeCount++;
                    }
                }
            }
        }

        m_UpgradeTipNode.SetActive(needTip);
        if (needTip)
        {
            m_UpgradeCountText.text = upgradeCount.ToString();
        }
    }


    /// <summary>
    /// Counts the upgrades that are unlocked by the newest level, showable, and flagged as new for
    /// this map. The badge is hidden at 0, and the text is only written when the count is positive.
    /// </summary>
    private void RefreshUpgradeTip()
    {
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        StorageMap map = storage.mapProxy.GetStorageMap(Singleton<MainDataManager>.Instance.CurrentMapId);
        int level = map.GetNewestLevel(true);

        int upgradeCount = 0;
        int mapId = Singleton<MainDataManager>.Instance.CurrentMapId;
        UpgradeTableData upgradeTableData = Singleton<MainDataManager>.Instance.GetUpgradeTableData(Singleton<MainDataManager>.Instance.CurrentMapId);
        foreach (var kv in upgradeTableData.GetUpgradeDic())
        {
            UpgradeData data = kv.Value;
            bool unlocked = level >= data.m_UnlockLevel;
            if (unlocked && data.m_CanShow && Singleton<BackgroundDataManager>.Instance.IsNewUpgrade(mapId, data.m_ItemId))
            {
                upgradeCount++;
            }
        }

        m_UpgradeTipNode.SetActive(upgradeCount > 0);
        if (upgradeCount > 0)
        {
            m_UpgradeCountText.text = upgradeCount.ToString();
        }
    }

    /// <summary>
    /// Pairs with the Subscribe in Start, so that events stop reaching a destroyed window.
    /// </summary>
    void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<UpgradeEvent>(this);
    }

    public void OnNotify(UpgradeEvent message)
    {
        //whether show upgrade tip
        RefreshUpgradeTip();
    }

    private LevelChooseItem m_GuideItem;
    // start guide when first time open map.
    public void StartGuide()
    {
        if (GuideUtils.IsGuideFinished(UIGuideStep.GameStart))
        {
            return;
        }
        // m_GuideItem is set by RefreshLevels. The tap clears the pointer and clicks the first
        // level, which opens the begin popup, whose own Start points at the start button. The
        // GameStart guide is only finished there.
        Button button = m_GuideItem.GetComponentInChildren<Button>();
        if (button != null && SingletonOnce<UIGuider>.Instance != null)
        {
            RectTransform rt = button.GetComponent<RectTransform>();
            SingletonOnce<UIGuider>.Instance.GuidePoint(rt, true, () =>
            {
                SingletonOnce<UIGuider>.Instance.GuidePoint(Vector2.zero, 0, false);
                m_GuideItem.OnItemClick();
            });
        }
    }

	private bool m_IsFocused;
	/// <summary>
	/// Runs one second after OnOpened, which gives the list time to be built.
	/// </summary>
	private IEnumerator WaitToStartGuide()
	{
		yield return new WaitForSeconds (1.0f);
		StartGuide ();
	}

    public void SetCurrentAnimationItem(LevelChooseItem item)
    {
        m_CurrentAnimationItem = item;
    }

    public void SetNextAnimationItem(LevelChooseItem item)
    {
        m_NextAnimationItem = item;
    }

    public void SetIsPlayAnimation()
    {
        m_IsPlayAnimation = true;
    }

    /// <summary>
    /// Called when the current item's completion animation ends. If a diamond bonus is due, the
    /// claim animation plays first, and OnOpenGiftAnimationEnd unlocks the next item later.
    /// Otherwise the next item, if any, unlocks now. The flag stays set while a follow-up plays.
    /// </summary>
    public void OnCompleteAnimationEnd()
    {
        m_IsPlayAnimation = false;
        if (m_IsNeedBonusDiamond)
        {
            m_CurrentAnimationItem.ShowClaimAnimation();
            m_IsNeedBonusDiamond = false;
            m_IsPlayAnimation = true;
        }
        else
        {
            if (m_NextAnimationItem != null)
            {
                m_NextAnimationItem.ShowUnlockAnimation();
                m_IsPlayAnimation = true;
            }
            m_NextAnimationItem = null;
        }
    }

    public void OnUnlockAnimationEnd()
    {
        m_IsPlayAnimation = false;
    }

    /// <summary>
    /// Ends the claim step and starts the pending unlock animation, if any. The next item is
    /// dropped afterwards, so it unlocks at most once.
    /// </summary>
    public void OnOpenGiftAnimationEnd()
    {
        m_IsPlayAnimation = false;
        if (m_NextAnimationItem != null)
        {
            m_IsPlayAnimation = true;
            m_NextAnimationItem.ShowUnlockAnimation();
        }
        m_NextAnimationItem = null;
    }
}
