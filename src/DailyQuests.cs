/*
 * Runs the daily quests panel. Show rebuilds one DailyQuestsItem per task from DailyQuestsManager,
 * marks the tasks as read, restarts a countdown to the next task refresh and counts complete and
 * finished items. Update shows the countdown and, when it runs out, rebuilds the list and resets
 * the gift box. The gift box opens once at least three tasks are finished and the saved bonusFlag
 * is not 1; OnGiftOpened grants the task reward pack and sets that flag. Start subscribes to the
 * ad and task events that refresh the items, and Close, called when the popup closes, removes them
 * and stops Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class DailyQuests : MonoBehaviour, IEventHandler<CheckRewardAdsEvent>, IEventHandler<PlayRewardAdsEndEvent>, IEventHandler<CheckAdsFinishEvent>, IEventHandler<TaskEventRefresh>
{
    public ScrollRect m_ScrollView;
    public DailyQuestsItem m_DailyQuestsPrefab;
    public Text m_TimeText;
    public Text m_TipText;
    public Animator[] m_CompleteAnimators;

    /// <summary>
    /// Number of finished tasks needed to open the gift box; it is also shown in the tip text.
    /// </summary>
    const int MAXCOMPLETECOUNT = 3;

    [HideInInspector]
    public int m_CompleteCount = 0;
    [HideInInspector]
    public int m_FinishedCount = 0;

    bool m_IsClosed = false;
    Animator m_Animator;

    public string m_ClaimedState = "task_left_opened";

    private string m_RemainKey = "DailyQuests";

    List<DailyQuestsItem> m_Items = new List<DailyQuestsItem>();
    public void Show()
    {
        m_Items.Clear();
        // Old rows are destroyed before the rebuild so items are not duplicated.
        GameObjectVisitor.RemoveAllChildren(this.m_ScrollView.content.gameObject);
        DailyQuestsManager manager = TaskManager.Instance.GetDailyQuestsManager();
        List<int> tasks = manager.GetTaskList();
        // Restarts the countdown under m_RemainKey; Update and Close use the same key.
        TimeCalculator.Instance.CreateTimeCalculator(m_RemainKey, manager.GetRemainRefreshTime());

        bool activeAdsbtn = SingletonPersistent<AdsMan>.Instance.CanShowRewardAds(GameRewardVideoAdsPlace.Refresh_task);

        // Marks the tasks read, which the popup's daily red dot reads back.
        manager.SetTaskRead();

        m_CompleteCount = 0;
        m_FinishedCount = 0;
        for (int i = 0; i < tasks.Count; ++i)
        {
            DailyQuestsItem item = CreateItems();
            item.SetParent(this);
            item.Show(i, tasks[i]);
            item.RefreshAds(activeAdsbtn);
            if (item.IsComplete())
            {
                m_CompleteCount++;
            }
            // m_FinishedCount drives the gift box and the effect animators.
            if(item.IsFinished())
            {
                m_FinishedCount++;
            }
            m_Items.Add(item);
        }
        refreshAnimation();
        m_TipText.text = String.Format(LanguageManager.Instance.GetStringByKey("ui_dailyquests_tip"), MAXCOMPLETECOUNT);
    }

    private DailyQuestsItem CreateItems()
    {
        DailyQuestsItem item = GameObject.Instantiate<DailyQuestsItem>(this.m_DailyQuestsPrefab);
        item.gameObject.SetActive(true);
        item.transform.SetParent(this.m_ScrollView.content.transform, false);

        return item;
    }

    void refreshAnimation()
    {
        // Sets m_Animator, which RefreshGiftBox and OnOpenGift use, so this must run before them;
        // Show and Start both call it.
        m_Animator = GetComponent<Animator>();
        if (m_FinishedCount >= MAXCOMPLETECOUNT)
        {
            m_Animator.SetFloat("finished", 1);
            // A gift already claimed jumps straight to the claimed state rather than waiting for
            // another opening.
            if (StorageManager.Instance.GetStorage().task.bonusFlag == 1)
            {
                m_Animator.SetInteger("claimed", 1);
                Utils.JumpToAnimation(m_Animator, m_ClaimedState, 1.0f, -1);
            }
        }
        else
        {
            m_Animator.SetFloat("finished", 0);
        }

        for (int i = 0; i < m_CompleteAnimators.Length; ++i)
        {
            // Only the first m_FinishedCount effect animators change: with two finished, animators
            // 0 and 1 jump to the open effect and index 2 is left as is.
            if (i < m_FinishedCount)
            {
                if (i != 2)
                {
                    m_CompleteAnimators[i].ResetTrigger("finished");
                    Utils.JumpToAnimation(m_CompleteAnimators[i], "task_right_effect_open", 1.0f, -1);
                }
                else
                {
                    // The third effect shows finished while the gift is unclaimed and opened once
                    // it is claimed.
                    if (StorageManager.Instance.GetStorage().task.bonusFlag != 1)
                    {
                        m_CompleteAnimators[i].SetTrigger("finished");
                    }
                    else
                    {
                        m_CompleteAnimators[i].SetTrigger("opened");
                    }
                }
            }
        }
    }

    void Start()
    {           
        refreshAnimation();

        EventManager.Instance.Subscribe<CheckRewardAdsEvent>(this);
        EventManager.Instance.Subscribe<PlayRewardAdsEndEvent>(this);
        EventManager.Instance.Subscribe<CheckAdsFinishEvent>(this);
        EventManager.Instance.Subscribe<TaskEventRefresh>(this);
    }

    void RefreshGiftBox()
    {
        // Returns the gift and the lit effect animators to their default states and zeroes the
        // finished count for the new day's tasks.
        m_Animator.SetFloat("finished", 0);
        Utils.JumpToAnimation(m_Animator, "default", 0.0f, -1);

        for (int i = 0; i < m_CompleteAnimators.Length; ++i)
        {
            if (i < m_FinishedCount)
            {
                m_CompleteAnimators[i].ResetTrigger("finished");
                Utils.JumpToAnimation(m_CompleteAnimators[i], "task_right_effect_default", 0.0f, -1);
            }
        }
        m_FinishedCount = 0;
    }

    public void Update()
    {
        if (m_IsClosed)
        {
            return;
        }

        long time = TimeCalculator.Instance.GetTimeLeft(m_RemainKey);
        // Show restarts the countdown from the manager's new remaining time before the gift box is
        // reset.
        if(time <= 0)
        {
            Show();
            RefreshGiftBox();
        }
        else
        {
            m_TimeText.text = Utils.GetTimeString("%hh:%mm:%ss", Mathf.RoundToInt(time));
        }
    }

    public void Close()
    {
        m_IsClosed = true;
        // After Close, m_IsClosed stops Update, and the timer and event subscriptions are removed.
        TimeCalculator.Instance.RemoveTimeCalculator(m_RemainKey);
        EventManager.Instance.Unsubscribe<CheckRewardAdsEvent>(this);
        EventManager.Instance.Unsubscribe<PlayRewardAdsEndEvent>(this);
        EventManager.Instance.Unsubscribe<CheckAdsFinishEvent>(this);
        EventManager.Instance.Unsubscribe<TaskEventRefresh>(this);
    }

    private void RefreshALlItemAdsState()
    {
        // Ad availability is checked once and passed to every item.
        bool activeAdsbtn = SingletonPersistent<AdsMan>.Instance.CanShowRewardAds(GameRewardVideoAdsPlace.Refresh_task);

        for (int i = 0; i < m_Items.Count; ++i)
        {
            m_Items[i].RefreshAds(activeAdsbtn);
        }
    }

    public void RefreshAllItems()
    {
        DailyQuestsManager manager = TaskManager.Instance.GetDailyQuestsManager();
        List<int> tasks = manager.GetTaskList();
        // Reuses existing rows; the task list must be at least as long as m_Items.
        for (int i = 0; i < m_Items.Count; ++i)
        {
            m_Items[i].Show(i, tasks[i], false);
        }
    }

    public void OnNotify(CheckAdsFinishEvent message)
    {
        RefreshALlItemAdsState();
    }

    public void OnNotify(CheckRewardAdsEvent message)
    {
        Debug.Log("DailyQuests OnAdsAvailableChanged place");
        RefreshALlItemAdsState();
    }

    public void OnNotify(PlayRewardAdsEndEvent message)
    {
        Debug.Log("DailyQuestsItem.OnPlayAdsEnd ");
        // Only ads played for the task-refresh slot are forwarded to the items.
        if (message.place == GameRewardVideoAdsPlace.Refresh_task)
        {
            Debug.Log("DailyQuestsItem.OnPlayAdsEnd RefreshCurrentTask");
            for (int i =0; i < m_Items.Count; ++i)
            {
                m_Items[i].OnPlayAdsEnd();
            }
        }
    }

    public void OnNotify(TaskEventRefresh message)
    {
        for (int i = 0; i < m_Items.Count; ++i)
        {
            m_Items[i].RefreshTaskEvent(message.m_TaskType);
        }
    }

    /// <summary>
    /// Called when a task is collected: the count rises first, so the third collection triggers
    /// effect animator 2; counts past the array change nothing.
    /// </summary>
    public void OnTaskCollected(DailyQuestsItem item)
    {
        m_FinishedCount++;
        if (m_FinishedCount - 1 < m_CompleteAnimators.Length)
        {
            m_CompleteAnimators[m_FinishedCount - 1].SetTrigger("finished");
        }
    }

    public void OnOpenGift()
    {
        
        // The gift opens only with enough finished tasks and no earlier claim; the reward itself
        // is granted in OnGiftOpened.
        if (m_FinishedCount < MAXCOMPLETECOUNT)
        {
            return;
        }

        if (StorageManager.Instance.GetStorage().task.bonusFlag == 1)
        {
            return;
        }

        m_Animator.SetTrigger("open");
    }

    public void OnGiftOpened()
    {
        // The opened state is set only when there are exactly three effect animators.
        if (m_CompleteAnimators.Length == 3)
        {
            m_CompleteAnimators[2].ResetTrigger("finished");
            m_CompleteAnimators[2].SetTrigger("opened");
        }
        Utils.ShowReward(RewardPackType.Task, "task_reward", null);
        // The claim is saved by setting bonusFlag and marking storage dirty, which blocks
        // OnOpenGift from opening the gift again.
        StorageManager.Instance.GetStorage().task.bonusFlag = 1;
        SingletonPersistent<StorageManager>.Instance.SetDirty(true);
    }
}
