/*
 * Drives the island's daily task button. It sets the new, finish and red-dot badges from the task
 * managers and animates progress changes through an IslandTaskProgress, one task index at a time.
 * Indices that change while another is animating wait in m_WaitShow; IslandTaskProgress calls
 * ShowProgressEnd when an animation ends, which shows the next waiting index or hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IslandTask : MonoBehaviour, IEventHandler<DailyTaskProgressEvent>
{
    public GameObject m_TaskNew;
    public GameObject m_TaskFinish;
    public GameObject m_TaskRed;
    public Slider m_Slider;
    public Text m_SliderText;
    public Text m_DesText;
    public IslandTaskProgress m_TaskProgress;

    private List<int> m_WaitShow = new List<int>();
    /// <summary>
    /// Index currently animating, -1 when none.
    /// </summary>
    private int m_currentShowIndex = -1;

    private void Start()
    {
        //订阅相应事件
        EventManager.Instance.Subscribe<DailyTaskProgressEvent>(this);
    }

    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<DailyTaskProgressEvent>(this);
    }

    public void OnClick()
    {
        // Opens the daily task tab of the achievement quest popup unless that popup is already the
        // top window.
        if (Singleton<UIManager>.Instance.GetTopPopWindow() == null
            || (Singleton<UIManager>.Instance.GetTopPopWindow() != null && Singleton<UIManager>.Instance.GetTopPopWindow().name != "achievement/Prefabs/achievement_quest"))
        {
            Singleton<UIManager>.Instance.OpenPopWindow("achievement/Prefabs/achievement_quest", null, AchievementController.TableType.DailyTask);
        }
    }

    public void OnNotify(DailyTaskProgressEvent msg)
    {
        RefreshTaskState(msg.isTaskRead);
    }

    public void RefreshTaskState(bool isTaskRead = false)
    {
        var dailyMgr = Singleton<TaskManager>.Instance.GetDailyQuestsManager();
        // Holds the negation of IsCurrentTaskRead; the new badge needs it true and nothing
        // claimable in daily tasks or achievements.
        bool isCurTaskRead = !dailyMgr.IsCurrentTaskRead();
        bool isCurTaskCompNoRec = dailyMgr.IsTaskCompleteNoReceived();
        var isCurAchieveTaskCompNoRec = Singleton<TaskManager>.Instance.GetAchievementManager().IsTaskCompleteTarget();

        m_TaskNew.SetActive(!isCurTaskCompNoRec && isCurTaskRead && !isCurAchieveTaskCompNoRec);
        m_TaskFinish.SetActive(isCurTaskCompNoRec || isCurAchieveTaskCompNoRec);
        m_TaskRed.SetActive(m_TaskNew.activeSelf || m_TaskFinish.activeSelf);

        if (!isTaskRead)
        {
            // Checks the first three task indices for progress to animate.
            for (int i = 0; i < 3; i++)
            {
                Show(i);
            }
        }
    }

    private void Show(int index, bool inDequeue = false)
    {
        bool canShow = true;
        var dailyTaskMgr = Singleton<TaskManager>.Instance.GetDailyQuestsManager();
        var taskConfigData = dailyTaskMgr.GetTaskByIndex(index);

        if (taskConfigData == null)
        {
            canShow = false;
        }
        else
        {
            int fromVal = dailyTaskMgr.GetLastNotifyProgress(index);
            int toVal = dailyTaskMgr.GetCurrentProgress(index);

            if (fromVal == toVal)
            {
                canShow = false;
            }
            else
            {
                // Another index is animating, so this one is queued; the same index showing again
                // starts a new animation over the current one.
                if (m_currentShowIndex >= 0 && m_currentShowIndex != index)
                {
                    m_WaitShow.Add(index);
                    canShow = false;
                }
                else
                {
                    m_currentShowIndex = index;
                    m_TaskProgress.Show(this, taskConfigData, fromVal, toVal);
                    // Recording toVal means the same progress is not animated again on the next
                    // refresh.
                    dailyTaskMgr.SetLastNotifyProgress(index, toVal);
                }
            }
        }

        // An index taken from the queue with nothing to show ends its turn at once, so the queue
        // keeps draining.
        if (!canShow && inDequeue)
        {
            ShowProgressEnd();
        }
    }

    public void ShowProgressEnd()
    {
        if (m_WaitShow.Count == 0)
        {
            m_currentShowIndex = -1;
            m_TaskProgress.Hide();
        }
        else
        {
            m_currentShowIndex = -1;
            Show(m_WaitShow.Dequeue(), true);
        }
    }
}
