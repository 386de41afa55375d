/*
 * Drives one row of the daily quest list. It reads the slot's task and progress from the daily
 * quests manager, fills in the texts, progress bar and reward, and shows one of the buy, collect
 * or done nodes. Show renders the whole row and runs again after a collect or a task swap, while
 * task events animate the change with two tweens that end in TweenEnd, which works out the nodes
 * again. A task swap is paid with diamonds through OnRefresh and then OnTaskRefreshed, or with a
 * reward video through OnRefreshByVideo and then OnPlayAdsEnd. The animator is fetched in Start,
 * so a finished state found before then waits until Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestsItem : MonoBehaviour
{
    public DailyQuests          m_Parent;
    /// <summary>
    /// Slot position in the manager's parallel task lists; every manager query from this row uses
    /// it, not the task id.
    /// </summary>
    private int                 m_Index;
    private int                 m_TaskId;

    public Text                 m_NameText;
    public Text                 m_DesText;
    public Slider               m_Slider;
    public Text                 m_SliderText;
    public Image                m_RewardImage;
    public Text                 m_RewardCount;
    public Text                 m_RefreshDiamondText;
    public GameObject           m_BuyNode;
    public GameObject           m_DoneNode;
    public GameObject           m_VideoNode;
    public GameObject           m_CollectNode;
    /// <summary>
    /// Animator names: the refresh trigger plays when the player can pay, the finish trigger plays
    /// on collect, and the finish state is jumped to directly when the row is shown already done.
    /// </summary>
    public string               m_RefreshTrigger = "refresh";
    public string               m_FinishTrigger = "finish";
    public string               m_FinishState = "task_right_complete";

    /// <summary>
    /// After Show, at most one of these three is nonzero: the first positive reward among exp, coin
    /// and gem.
    /// </summary>
    private int                 m_RewardExp;
    private int                 m_RewardCoin;
    private int                 m_RewardDiamond;
    private bool                m_IsComplete;
    /// <summary>
    /// Set by Show when the row is already done before Start has fetched the animator, so that
    /// Start can apply the finished look.
    /// </summary>
    private bool                m_IsFinished;
    private Animator            m_Animator;
    /// <summary>
    /// Marks that this row started the current reward video, so OnPlayAdsEnd swaps only this row's
    /// task.
    /// </summary>
    private bool                m_IsPlayAds;
    private string              m_TaskType;
    /// <summary>
    /// Progress value currently shown; RefreshByTaskEvent tweens from it and then sets it to the
    /// new value.
    /// </summary>
    private int                 m_Progress;
    private TableTask           m_Task;
    /// <summary>
    /// True while the progress tweens run; OnRefresh ignores clicks during that time.
    /// </summary>
    private bool                m_RefreshTween;

    public void SetParent(DailyQuests parent)
    {
        m_Parent = parent;
    }

    /// <summary>
    /// Renders the row from scratch for the given slot and task; isCollect chooses the finish
    /// trigger animation over jumping straight to the finished state.
    /// </summary>
    public void Show(int index, int taskId, bool isCollect = false)
    {
        // Cleared first because only one reward branch below sets its value, and a previous task's
        // reward must not carry over to OnCollect.
        m_RewardExp = 0;
        m_RewardCoin = 0;
        m_RewardDiamond = 0;
        m_Index = index;
        m_TaskId = taskId;
        m_Task = TableManager.GetTaskByID(taskId);

        TableTaskRule taskRule = TableManager.GetTaskRuleByID(m_Task.taskid);
        m_NameText.text = Singleton<LanguageManager>.Instance.GetStringByKey(m_Task.name);
        // The rule's localized description is a format string that is filled with the target
        // count.
        m_DesText.text = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(taskRule.desc), m_Task.count);
        m_RefreshDiamondText.text = Singleton<Globals>.Instance.V.singleTaskRefresh.ToString();

        DailyQuestsManager manager = Singleton<TaskManager>.Instance.GetDailyQuestsManager();
        m_Progress = manager.GetTaskProgressByIndex(index);
        m_SliderText.text = string.Format("{0}/{1}", m_Progress, m_Task.count);
        // Any nonzero progress shows at least a tenth of the bar: with a count of 20, progress 1
        // gives 0.05, which is raised to 0.1. Zero progress leaves the bar empty.
        m_Slider.value = m_Progress > 0 ? Mathf.Max((float)m_Progress / (float)m_Task.count, 0.1f) : m_Progress;
        m_TaskType = taskRule.taskType;
        m_IsComplete = manager.IsTaskComplete(m_Index);
        bool isReceived = manager.IsTaskReceivedReward(m_Index);
        m_BuyNode.SetActive(!m_IsComplete);
        m_CollectNode.SetActive(m_IsComplete && !isReceived);
        m_DoneNode.SetActive(m_IsComplete && isReceived);
        // Before Start, m_Animator is still null, so the finished look is deferred through
        // m_IsFinished.
        if (IsComplete() && isReceived)
        {
            if (m_Animator != null)
            {
                OnFinished(isCollect);
            }
            else
            {
                m_IsFinished = true;
            }
        }
        // The checks run in order exp, coin, gem; a task with several rewards shows and grants
        // only the first positive one.
        if (m_Task.rewardExp > 0)
        {
            m_RewardCount.text = m_Task.rewardExp.ToString();
            m_RewardExp = m_Task.rewardExp;
        }
        else if (m_Task.rewardCoin > 0)
        {
            m_RewardCount.text = m_Task.rewardCoin.ToString();
            m_RewardCoin = m_Task.rewardCoin;
        }
        else if (m_Task.rewardGem > 0)
        {
            m_RewardCount.text = m_Task.rewardGem.ToString();
            m_RewardDiamond = m_Task.rewardGem;
        }
    }

    /// <summary>
    /// Animates the row from the shown progress to the stored progress over one second.
    /// </summary>
    void RefreshByTaskEvent()
    {
        DailyQuestsManager manager = Singleton<TaskManager>.Instance.GetDailyQuestsManager();
        int progress = manager.GetTaskProgressByIndex(m_Index);
        // When nothing changed, no tween starts, so TweenEnd does not run and the nodes stay as
        // they are.
        if (progress == m_Progress)
        {
            return;
        }
        float time = 1f;
        m_RefreshTween = true;
        // The integer tween drives the count text and calls TweenEnd when it finishes; the float
        // tween below drives the slider smoothly.
        iTween.ValueTo(gameObject, iTween.Hash("from", m_Progress, "to", progress, "time", time, "onupdatetarget", gameObject, "onupdate", "TweenOnUpdateCallBack", "oncomplete", "TweenEnd"));
        iTween.ValueTo(gameObject, iTween.Hash("from", (float)m_Progress, "to", (float)progress, "time", time, "onupdatetarget", gameObject, "onupdate", "TweenOnUpdateSlideCallBack"));
        // Updated at once to the target, so a second event during the tween is compared against
        // the new value.
        m_Progress = progress;
    }

    void TweenOnUpdateCallBack(int newValue)
    {
        m_SliderText.text = string.Format("{0}/{1}", newValue, m_Task.count);
    }

    void TweenOnUpdateSlideCallBack(float value)
    {
        // The tenth-of-a-bar floor applies on every frame, including a tween that starts from 0.
        m_Slider.value = Mathf.Max(value / (float)m_Task.count, 0.1f);
    }

    /// <summary>
    /// Works out completion again after the tween and shows the matching node; the buy node stays
    /// hidden while the video node is active, the same rule RefreshAds uses.
    /// </summary>
    void TweenEnd()
    {
        DailyQuestsManager manager = Singleton<TaskManager>.Instance.GetDailyQuestsManager();
        m_IsComplete = manager.IsTaskComplete(m_Index);
        bool isReceived = manager.IsTaskReceivedReward(m_Index);
        m_BuyNode.SetActive(!m_IsComplete && !m_VideoNode.activeSelf);
        m_CollectNode.SetActive(m_IsComplete && !isReceived);
        m_DoneNode.SetActive(m_IsComplete && isReceived);
        // A task that is already received here plays the collect-style finish trigger.
        if (IsComplete() && isReceived && m_Animator != null)
        {
            OnFinished(true);
        }
        // Clearing this lets OnRefresh accept clicks again.
        m_RefreshTween = false;
    }

    /// <summary>
    /// Caches the animator and applies a finished state that Show recorded before the animator
    /// existed.
    /// </summary>
    void Start()
    {
        m_Animator = GetComponent<Animator>();
        if (m_IsFinished)
        {
            OnFinished(false);
        }
    }

    public bool IsComplete()
    {
        return m_IsComplete;
    }

    /// <summary>
    /// Done means complete with the done node showing, and Show and TweenEnd turn that node on only
    /// after the reward was received.
    /// </summary>
    public bool IsFinished()
    {
        return m_IsComplete && m_DoneNode.activeSelf;
    }

    /// <summary>
    /// Without an animator nothing changes. With one, a collect plays the finish trigger and any
    /// other case jumps to the end state; either way the slider and reward icon are hidden.
    /// </summary>
    void OnFinished(bool isCollect)
    {
        if (m_Animator != null)
        {
            if (isCollect)
            {
                m_Animator.SetTrigger(m_FinishTrigger);
            }
            else
            {
                Utils.JumpToAnimation(m_Animator, m_FinishState, 1f, -1);
            }
            m_Slider.gameObject.SetActive(false);
            m_RewardImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only checks the balance and starts the refresh animation; the diamonds are spent in
    /// OnTaskRefreshed. With too few diamonds the diamond store opens instead.
    /// </summary>
    public void OnRefresh()
    {
        if (m_RefreshTween)
        {
            return;
        }

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        int diamondValue = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.diamonds;
        if (diamondValue >= Singleton<Globals>.Instance.V.singleTaskRefresh)
        {
            m_Animator.SetTrigger(m_RefreshTrigger);
        }
        else
        {
            Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/store", null, StoreProductType.Diamond);
        }
    }

    /// <summary>
    /// The video button shows only for an incomplete task when an ad can play, and the buy button
    /// takes its place otherwise; the second line reads the result of the first, so their order
    /// matters.
    /// </summary>
    public void RefreshAds(bool canShowAds)
    {
        Debug.LogFormat("DailyQuestsItem.RefreshAds canShowAds:{0}", canShowAds);
        m_VideoNode.SetActive(!m_IsComplete && canShowAds);
        m_BuyNode.SetActive(!m_IsComplete && !m_VideoNode.activeSelf);
    }

    /// <summary>
    /// Only online-time, coin-earning and ad-watching tasks animate live; other types are left for
    /// Show to pick up.
    /// </summary>
    public void RefreshTaskEvent(EnumTaskType taskType)
    {
        if (m_TaskType == EnumTaskType.keepOnline.ToString()
            || m_TaskType == EnumTaskType.earnCoins.ToString()
            || m_TaskType == EnumTaskType.watchAd.ToString())
        {
            RefreshByTaskEvent();
        }
    }

    /// <summary>
    /// Runs after a reward video ends; only the row that set m_IsPlayAds swaps its task.
    /// </summary>
    public void OnPlayAdsEnd()
    {
        if (m_IsPlayAds)
        {
            m_IsPlayAds = false;
            RefreshCurrentTask();
        }
    }

    public void OnRefreshByVideo()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        bool canShowReward = SingletonPersistent<AdsMan>.Instance.CanShowRewardAds(GameRewardVideoAdsPlace.Refresh_task);
        // Ads start only for incomplete tasks.
        if (!m_IsComplete && canShowReward)
        {
            SingletonPersistent<AdsMan>.Instance.ShowRewardAds(GameRewardVideoAdsPlace.Refresh_task);
            m_IsPlayAds = true;
        }
    }

    public void OnCollect()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
        DailyQuestsManager manager = Singleton<TaskManager>.Instance.GetDailyQuestsManager();
        // Checks the stored state again so that a second click cannot grant the reward twice.
        if (manager.IsTaskComplete(m_Index) && !manager.IsTaskReceivedReward(m_Index))
        {
            if (m_RewardExp > 0)
            {
                SingletonPersistent<StorageManager>.Instance.GetStorage().currency.exp += m_RewardExp;
                UIUtils.ShowRewardEffect(PropsType.Exp, m_RewardExp, m_RewardImage.transform.position);
            }
            if (m_RewardCoin > 0)
            {
                Singleton<CoinManager>.Instance.AddCoin(m_RewardCoin, "task_reward_one");
                UIUtils.ShowRewardEffect(PropsType.Coin, m_RewardCoin, m_RewardImage.transform.position);
            }
            if (m_RewardDiamond > 0)
            {
                Singleton<DiamondManager>.Instance.AddDiamond(m_RewardDiamond, "task_reward_one");
                UIUtils.ShowRewardEffect(PropsType.Diamond, m_RewardDiamond, m_RewardImage.transform.position);
            }
            // Marking the reward received before Show makes Show display the done node and, with
            // an animator, jump to the finished state, since isCollect defaults to false.
            manager.SetTaskReceivedReward(m_Index);
            Show(m_Index, m_TaskId);
            if (m_Parent != null)
            {
                m_Parent.OnTaskCollected(this);
            }
            EventManager.Instance.Trigger<DailyTaskProgressEvent>().Data(false).Trigger();
        }
    }

    /// <summary>
    /// Swaps the slot to a random task that no slot holds; a return of 0 means no candidate was
    /// left and the row stays unchanged.
    /// </summary>
    void RefreshCurrentTask()
    {
        DailyQuestsManager manager = Singleton<TaskManager>.Instance.GetDailyQuestsManager();
        int taskId = manager.RefreshSingleTaskEx(m_Index);
        if (taskId > 0)
        {
            Debug.LogFormat("DailyQuestsItem.RefreshCurrentTask taskId:{0}", taskId);
            Show(m_Index, taskId);
            manager.SetTaskRead();
        }
    }

    /// <summary>
    /// Spends the refresh cost and swaps the task only if that succeeds; otherwise the diamond
    /// store opens.
    /// </summary>
    public void OnTaskRefreshed()
    {
        if (Singleton<DiamondManager>.Instance.CostDiamond(Singleton<Globals>.Instance.V.singleTaskRefresh, "task_refresh"))
        {
            RefreshCurrentTask();
        }
        else
        {
            Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/store", null, StoreProductType.Diamond);
        }
    }
}
