/*
 * Shows the pre-level popup for one map level and then launches or restarts that level. OnOpened
 * takes the LevelBeginControllerData passed as the window argument and uses it to fill the title,
 * the target text, the earned stars, a fixed set of friend rows and the three buffer widgets.
 * Start then runs either the first-time start guide or a pending props guide. OnStart checks
 * energy, applies the buffers, and either changes to the level scene or restarts the current level
 * and reports back through the data's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.U2D;

public class LevelBeginController : UIPopWindow
{
    public Text m_Title;

    public Image[] m_Stars;
    public GameObject m_TargetNode;
    public LevelTarget m_Target;

    public GameObject m_InviteFriendsNode;
    public GameObject m_FirendsNode;

    public GameObject m_LockNode;
    public Text m_LockText;

    public LevelBeginFriendItemController m_FriendItemPrefab;
    public ScrollRect m_ScrollView;

    public Button m_StartButton;

    [Header("Buffer")]
    public LevelBeginBufferController m_SupperCooker;
    public LevelBeginBufferController m_MagicShoes;
    public LevelBeginBufferController m_Tip;

    private LevelBeginControllerData m_BeginData;

    private bool m_IsStart;

	/// <summary>
	/// Window argument for this popup. LevelChooseController.OnLevelStart fills map and timeLine
	/// and leaves isRestart false. A true isRestart sends OnStart down the RestartGame path instead
	/// of a scene change.
	/// </summary>
	public class LevelBeginControllerData
    {
        public TableMap map = null;
        public TableTimeline timeLine = null;
        public bool isRestart = false;

        public delegate void CloseEvent(object arg = null);
        public event CloseEvent OnCallBack;

        /// <summary>
        /// Raises OnCallBack only when a handler is attached, so a data object with no subscriber
        /// is safe to pass.
        /// </summary>
        public void CallBack(object arg = null)
        {
            if (OnCallBack != null)
            {
                OnCallBack(arg);
            }
        }

    }

    protected override void OnOpened(object arg = null)
    {
        base.OnOpened(arg);

        // A direct cast, so any other argument type throws here. map and timeLine must both be
        // set, because their ids are read on the next lines.
        m_BeginData = (LevelBeginControllerData) arg;

        int mapId = m_BeginData.map.id;
        int levelId = m_BeginData.timeLine.id;

        // For example, map 2 and timeline 105 give the localized level word, then "2-", then
        // whatever Utils.GetLevelDisplay returns for 105.
        m_Title.text = string.Format("{0} {1}-{2}", Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.common_level, string.Empty) , mapId, Utils.GetLevelDisplay(levelId));
        MapTableManager man = Singleton<MainDataManager>.Instance.CurrentMapTableMan;
        TableLevel table = man.GetLevelByID(levelId);
        // The localized pattern is filled with the level's star1 value. If the key is missing,
        // "{0}" is the fallback, which leaves just the number.
        string targetTxt = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_start_notarget_coins, "{0}"), table.star1);
        if (m_Target != null)
        {
			m_Target.ShowTarget(table.target, targetTxt);
        }
        m_FirendsNode.SetActive(false);
        m_LockNode.SetActive(false);
        StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapId);
        StorageLevel storageLevel = storageMap.GetLevel(levelId);
        // Stays 0 when the level has no stored record. Each star image at an index below the count
        // is shown, so 2 stars with three images shows the first two.
        int star = 0;
        if (storageLevel != null)
        {
            star = storageLevel.star;
        }
        for (int i = 0; i < m_Stars.Length; i++)
        {
            m_Stars[i].gameObject.SetActive(i < star);
        }

        m_InviteFriendsNode.SetActive(false);
        m_FirendsNode.SetActive(true);


        // Rebuilds the friend rows on each open, then asks each buffer widget to refresh its own
        // state.
        CreateFriends();

        m_SupperCooker.Refresh();
        m_MagicShoes.Refresh();
        m_Tip.Refresh();
    }

    /// <summary>
    /// Both guides are checked only once, when the component starts. The props guide runs only
    /// after the GameStart guide is finished, and only when at least one of the three props steps
    /// is triggered.
    /// </summary>
    void Start()
    {
        // guide to start
        if (!GuideUtils.IsGuideFinished(UIGuideStep.GameStart))
        {
            StartCoroutine(StartGuide());
        }
        else
        {
            // guide to use props.
            if (GuideUtils.IsGuideTrigged(UIGuideStep.Props1) || GuideUtils.IsGuideTrigged(UIGuideStep.Props2) || GuideUtils.IsGuideTrigged(UIGuideStep.Props3))
            {
                Singleton<UIManager>.Instance.ShowIndicator();
                DoGuideProps();
            }
        }
    }

    /// <summary>
    /// Marks the window as started. It then takes one of two paths, both gated by CheckEnergy on
    /// the configured energyCost. A fresh start changes to the level scene. A restart calls
    /// LevelManager.RestartGame and then the data callback. If energy is short, the buy-life window
    /// opens instead.
    /// </summary>
    public void OnStart()
    {
        m_IsStart = true;
        if (!m_BeginData.isRestart)
        {
			// get energy cost
			int energyCost = Singleton<Globals>.Instance.V.energyCost;
            // get current life count
			int life = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.energies;

			if (Singleton<EnergyManager>.Instance.CheckEnergy (energyCost))
            {
                Singleton<BackgroundDataManager>.Instance.UseAvataInfo().CalculateAvataInfo();
                // On both paths the level props info is reset before the three CheckUse calls, so
                // the buffers are applied to a cleared props record.
                Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().Reset();

                m_SupperCooker.CheckUse();
                m_MagicShoes.CheckUse();
                m_Tip.CheckUse();
                SingletonPersistent<SceneMan>.Instance.ChangeToLevelScene(m_BeginData.map.id, m_BeginData.timeLine.id);
                SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelStart, false);
            }
            else
            {
                Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/Buy_life");
            }
        }
        else
        {
			// get energy cost
			int energyCost = Singleton<Globals>.Instance.V.energyCost;

			if (Singleton<EnergyManager>.Instance.CheckEnergy (energyCost))
            {
                Singleton<BackgroundDataManager>.Instance.UseAvataInfo().CalculateAvataInfo();
                Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().Reset();

                m_SupperCooker.CheckUse();
                m_MagicShoes.CheckUse();
                m_Tip.CheckUse();
                LevelManager.Instance.RestartGame();
                // m_IsStart was set to true at the top of this method, so the handler always
                // receives true here.
                m_BeginData.CallBack(m_IsStart);
                SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_LevelStart, false);
            }
            else
            {
                Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/Buy_life");
            }
        }
        // 记录点击第几关统计
        switch (m_BeginData.timeLine.id)
        {
            // This switch runs after both branches, so a click on timeline 101, 102 or 103 is
            // logged even when the buy-life window opened instead of the level.
            case 101:
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.ClickFirstLevel, true);
                break;
            case 102:
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.ClickSecondLevel, true);
                break;
            case 103:
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.ClickThirdLevel, true);
                break;
        }
    }

    public void OnInviteFriend()
    {
    }

    public void OnArrowLeft()
    {
    }

    public void OnArrowRight()
    {
    }

    /// <summary>
    /// Clears the scroll content, then creates five rows indexed 0 to 4 and hides the divider of
    /// the last one.
    /// </summary>
    private void CreateFriends()
    {
        GameObjectVisitor.RemoveAllChildren(m_ScrollView.content.gameObject);
		LevelBeginFriendItemController lastItem = null;
        for (int i = 0; i < 5; i++ )
        {
			lastItem = CreateLine();
            lastItem.Create(i);
        }
        if (lastItem != null)
        {
            lastItem.HideSplit();
        }
    }

    private LevelBeginFriendItemController CreateLine()
    {
		LevelBeginFriendItemController dailyQuestItem = Instantiate(m_FriendItemPrefab);
        dailyQuestItem.gameObject.SetActive(true);
        // worldPositionStays false keeps the prefab's local layout under the scroll content.
        dailyQuestItem.transform.SetParent(m_ScrollView.content.transform, false);
        return dailyQuestItem;
    }

    /// <summary>
    /// Waits 0.4 seconds before pointing at the start button. Tapping it ends the GameStart guide,
    /// logs the step and calls OnStart. Nothing happens if the button or the guider instance is
    /// missing.
    /// </summary>
    private System.Collections.IEnumerator StartGuide()
    {
        yield return new WaitForSeconds(0.4f);
        // create new guide.
        if (m_StartButton != null && SingletonOnce<UIGuider>.Instance != null)
        {
            RectTransform rt = m_StartButton.GetComponent<RectTransform>();
            SingletonOnce<UIGuider>.Instance.GuidePoint(rt, true, () =>
                {
                    SingletonOnce<UIGuider>.Instance.StopGuide();
                    GuideUtils.FinishGuide(UIGuideStep.GameStart);
                    Singleton<LogMan>.Instance.UserStepRecord(UserStepType.ClickLevelStart, true);
                    OnStart();
                });
        }
    }

    private void DoGuideProps()
    {
        // The callback hides the indicator shown in Start, then runs only the first triggered
        // props step, checked in the order Props1 (magic shoes), Props2 (super cooker), Props3
        // (tip).
        UIGuider.CreateGuide(() =>
            {
                Singleton<UIManager>.Instance.HideIndicator();
                if (GuideUtils.IsGuideTrigged(UIGuideStep.Props1))
                {
                    OnGuideProps(UIGuideStep.Props1, m_MagicShoes);
                }
                else if (GuideUtils.IsGuideTrigged(UIGuideStep.Props2))
                {
                    OnGuideProps(UIGuideStep.Props2, m_SupperCooker);
                }
                else if (GuideUtils.IsGuideTrigged(UIGuideStep.Props3))
                {
                    OnGuideProps(UIGuideStep.Props3, m_Tip);
                }
            });
    }

    /// <summary>
    /// Chains three dialogs, 0, 1 and 2, for the step. Only the third one points at the buffer's
    /// first child Button. Tapping that button uses the buffer through OnClick, stops the guide and
    /// marks the step finished.
    /// </summary>
    private void OnGuideProps(UIGuideStep step, LevelBeginBufferController controller)
    {  
        SingletonOnce<UIGuider>.Instance.StartGuide(step);
        SingletonOnce<UIGuider>.Instance.GuideWithDialog((int)step, 0, null, false, () =>
        {
            SingletonOnce<UIGuider>.Instance.GuideWithDialog((int)step, 1, null, false, () =>
            {
                Button button = controller.GetComponentInChildren<Button>();
                RectTransform rt = button.GetComponent<RectTransform>();
                SingletonOnce<UIGuider>.Instance.GuideWithDialog((int)step, 2, rt, true, () =>
                    {
                        controller.OnClick();
                        SingletonOnce<UIGuider>.Instance.StopGuide();
                        GuideUtils.FinishGuide(step);
                    });
            });
        });
    }
}
