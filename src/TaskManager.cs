/*
 * Owns the daily quest and achievement managers and turns TaskEvent messages into progress for
 * both. Init must run first: with the task feature on it subscribes to events, rolls any daily
 * tasks that are due and lets Update run, and with it off it wipes the stored task and achievement
 * data. While an online task exists, Update raises one keepOnline event per full minute, and the
 * change flags record which stored data must be marked dirty.
 */
using UnityEngine;
using System;

public class TaskManager : Singleton<TaskManager>, IEventHandler<TaskEvent>
{
    DailyQuestsManager      m_DailyQuestsManager;
    AchievementManager      m_AchieveManager;
    /// <summary>
    /// Lets Update count minutes; it is set once a keepOnline task is found or assigned, and
    /// nothing in this class sets it back to false.
    /// </summary>
    bool                    m_IsHaveOnlineTask;
    float                   m_TaskOnlineTime;
    bool                    m_IsInit;
    bool                    m_IsDailyTaskChange;
    bool                    m_IsAchievementChange;

    public void Init()
    {
        m_DailyQuestsManager = new DailyQuestsManager();
        m_AchieveManager = new AchievementManager();

        if (Singleton<Globals>.Instance.V.openTask == 1)
        {
            EventManager.Instance.Subscribe<TaskEvent>(this);
            m_DailyQuestsManager.CheckNeedRefreshTask();
            m_IsInit = true;
        }
        else
        {
            // clear static task data
            StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
            // Cleared only when tasks were rolled at some point, so the storage is not marked
            // dirty on every start.
            if (task.taskLastRefresh != 0)
            {
                task.taskId.Clear();
                task.taskProgress.Clear();
                task.tastReceived.Clear();
                task.taskLastRefresh = 0;
                task.IsDirty = true;
            }

            StorageAchieve achieve = SingletonPersistent<StorageManager>.Instance.GetStorage().achieve;
            if (achieve.steps != null && achieve.steps.Length > 0)
            {
                achieve.steps = null;
                achieve.IsDirty = true;
            }
        }
    }

    public void CheckHaveOnlineTask()
    {
        if (!m_IsHaveOnlineTask)
        {
            m_IsHaveOnlineTask = m_DailyQuestsManager.IsHaveOnlineTask();
        }
    }

    public void SetHaveOnlineTask()
    {
        m_IsHaveOnlineTask = true;
    }

    /// <summary>
    /// Restarts the accumulated online time at zero.
    /// </summary>
    public void SetTaskOnlineTime(int times)
    {
        m_TaskOnlineTime = 0;
    }

	public void Update(float dt)
    {
        if (!m_IsInit)
        {
            return;
        }
        if (m_IsHaveOnlineTask)
        {
            m_TaskOnlineTime += dt;
            // Each 60 seconds of accumulated time raises one keepOnline event with count 1; any
            // time beyond 60 is dropped.
            if (m_TaskOnlineTime >= 60f)
            {
                m_TaskOnlineTime = 0;
                EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.keepOnline,1,-1,-1).Trigger();
            }
        }
    }

    /// <summary>
    /// Created on first use so callers work even before Init.
    /// </summary>
    public DailyQuestsManager GetDailyQuestsManager()
    {
        if (m_DailyQuestsManager == null)
        {
            m_DailyQuestsManager = new DailyQuestsManager();
        }

        return m_DailyQuestsManager;
    }

    public AchievementManager GetAchievementManager()
    {
        if (m_AchieveManager == null)
        {
            m_AchieveManager = new AchievementManager();
        }

        return m_AchieveManager;
    }

    /// <summary>
    /// Passes the same type and count to both managers; achievements also get the map and level.
    /// </summary>
    public void OnNotify(TaskEvent message)
    {
        EnumTaskType type = message.m_TaksType;
        int count = message.m_Count;

        GetDailyQuestsManager().AddTaskProgress(type, count);
        m_AchieveManager.AddTaskProgress(type, count, message.m_MapId, message.m_LevelId);
    }

    /// <summary>
    /// A start time of zero is set to now, so this first level counts. Each level within 12 hours
    /// (43200 seconds) of the stored start raises a completeLvIn12Hour event; after that, or if the
    /// clock went backwards, the window restarts at now with no event.
    /// </summary>
    public void SetLevelCompleteDuringHour()
    {
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        int nowTime = (int)Utils.TotalSeconds();
        if (storage.task.lasLvTime == 0)
        {
            storage.task._lasLvTime = nowTime;
        }
        if (nowTime - storage.task.lasLvTime < 12 * 3600 && nowTime - storage.task.lasLvTime >= 0)
        {
            EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.completeLvIn12Hour, 1, -1, -1).Trigger();
        }
        else
        {
            storage.task._lasLvTime = nowTime;
        }
    }

    public void SetTaskDirty()
    {
        if (m_IsDailyTaskChange)
        {
            StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
            task.IsDirty = true;
        }
        if (m_IsAchievementChange)
        {
            StorageAchieve achieve = SingletonPersistent<StorageManager>.Instance.GetStorage().achieve;
            achieve.IsDirty = true;
        }
    }

    public void ClearTaskChangeState()
    {
        m_IsDailyTaskChange = false;
        m_IsAchievementChange = false;
    }

    /// <summary>
    /// Storage is marked dirty at once only while on the island; otherwise the flag stays set until
    /// the next SetTaskDirty call.
    /// </summary>
    public void SetDailyTaskIsChange()
    {
        m_IsDailyTaskChange = true;
        if (Singleton<BackgroundDataManager>.Instance.IsInIsland)
        {
            SetTaskDirty();
        }
    }

    public void SetAchievementIsChange()
    {
        m_IsAchievementChange = true;
        if (Singleton<BackgroundDataManager>.Instance.IsInIsland)
        {
            SetTaskDirty();
        }
    }

    /// <summary>
    /// Limit codes: 1 needs a mobile device, 2 a passed level, 3 a level not yet passed, and 4 a
    /// level position that stays within 40 once levelId is added; any other code is rejected.
    /// </summary>
    public bool IsVaild(int mapId, int levelId, int limit)
    {
        bool vaild = false;
        bool isPass = Utils.IsPassLevel(mapId, levelId, true);
        switch (limit)
        {
            case 1:
                if (DeviceHelper.IsIOSOrAndroid())
                    vaild = true;
                break;
            case 2:
                if (isPass)
                    vaild = true;
                break;
            case 3:
                if (!isPass)
                    vaild = true;
                break;
            case 4:
                int realLevel = Utils.GetHighestLevelId();
                // Only the last two digits of the highest level count: 205 gives 5, so levelId 30
                // yields 35 and the task is valid, while levelId 36 yields 41 and it is not.
                int level = realLevel % 100;
                if (level + levelId > 40)
                {
                    vaild = false;
                }
                else
                    vaild = true;
                break;
            default:
                break;
        }

        return vaild;
    }
}
