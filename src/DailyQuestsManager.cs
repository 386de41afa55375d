/*
 * Keeps the three daily task slots in persistent storage: task ids, progress and received flags in
 * parallel lists indexed by slot, plus the time of the last full refresh. CheckNeedRefreshTask
 * rerolls all slots once the configured number of hours has passed, drawing first a weighted group
 * that no slot uses and then a weighted task inside that group; single slots can also be swapped.
 * Progress arrives as typed events through AddTaskProgress and is clamped at each task's count.
 * Two in-memory dictionaries hold each slot's progress before and after its last increase for
 * notifications, and they are cleared when a slot gets a new task.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DailyQuestsManager
{
    /// <summary>
    /// Number of slots; ResetTaskStorage sizes every storage list to this.
    /// </summary>
    const int QuestsMaxCount = 3;

    // Key: TaskIndex  Value: LastProgress
    Dictionary<int, int> m_LastProgress = new Dictionary<int, int>();
    /// <summary>
    /// Key: TaskIndex  Value: progress after the last increase; like m_LastProgress it lives only
    /// in memory.
    /// </summary>
    Dictionary<int, int> m_CurrentProgress = new Dictionary<int, int>();

	/// <summary>
	/// Rolls the tasks first if the refresh period has passed, then returns the stored id list.
	/// </summary>
	public List<int> GetTaskList()
    {
        CheckNeedRefreshTask();
        StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        List<int> taskList = task.taskId;
        return taskList;
    }

    /// <summary>
    /// Returns true when a full reroll happened. The period is taskRefresh hours, so 24 gives 86400
    /// seconds, and a reroll needs strictly more time than that since the last one.
    /// </summary>
    public bool CheckNeedRefreshTask()
    {
        bool isRefresh = false;
        long nowSeconds = Utils.TotalSeconds();
        long lastSeconds = SingletonPersistent<StorageManager>.Instance.GetStorage().task.taskLastRefresh;
        long refreshTime = Singleton<Globals>.Instance.V.taskRefresh * 60 * 60;
        if (nowSeconds - lastSeconds > refreshTime)
        {
            RefreshTask();
            // RefreshTask already stamps the time through ResetTaskStorage; this line stores the
            // moment read before the reroll.
            SingletonPersistent<StorageManager>.Instance.GetStorage().task.taskLastRefresh = nowSeconds;
            isRefresh = true;
        }
        return isRefresh;
    }

    /// <summary>
    /// Seconds until the next reroll. Any reroll that is due runs first, so the result is at least
    /// 0: with a 24 hour period and a refresh 1000 seconds ago it returns 85400.
    /// </summary>
    public int GetRemainRefreshTime()
    {
        CheckNeedRefreshTask();
        int totalSeconds = 0;
        long nowSeconds = Utils.TotalSeconds();
        long lastSeconds = SingletonPersistent<StorageManager>.Instance.GetStorage().task.taskLastRefresh;
        long refreshTime = Singleton<Globals>.Instance.V.taskRefresh * 60 * 60;
        totalSeconds = (int)(lastSeconds + refreshTime - nowSeconds);
        return totalSeconds;
    }

    /// <summary>
    /// Clears the three parallel lists and refills each with QuestsMaxCount zeros, so every slot
    /// index can be written before new ids are set.
    /// </summary>
    public void ResetTaskStorage()
    {
        StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        task.taskId.Clear();
        task.taskProgress.Clear();
        task.tastReceived.Clear();
        task.taskId.AddRange(new int[QuestsMaxCount]);
        task.taskProgress.AddRange(new int[QuestsMaxCount]);
        task.tastReceived.AddRange(new int[QuestsMaxCount]);
        task.taskLastRefresh = Utils.TotalSeconds();
        task.IsDirty = true;
    }

	/// <summary>
	/// Slots are filled in order, so each pick avoids the groups already chosen for earlier slots.
	/// </summary>
	public void RefreshTask()
    {
        ResetTaskStorage();

        for (int i = 0; i < QuestsMaxCount; i++)
        {
            RefreshAllTaskByIndex(i);
        }
    }

    /// <summary>
    /// Picks a new task for one slot in two weighted draws, first a group and then a task within
    /// it. Out-of-range indexes are ignored.
    /// </summary>
    public void RefreshAllTaskByIndex(int index)
    {
        if (index < 0 || index >= QuestsMaxCount)
        {
            return;
        }

        // get all task
        List<int> currentGroup = new List<int>();
        // The groups of every slot are excluded, including the slot being refilled, so the new
        // task comes from a group no slot holds now.
        for (int i = 0; i < QuestsMaxCount; i++)
        {
            TableTask task = GetTaskByIndex(i);
            if (task != null)
            {
                currentGroup.Add(task.group);
            }
        }

        // random group
        Dictionary<int, int> groupRange = new Dictionary<int, int>();
        List<TableTask> taskList = GetValidTaskList();
        int groupWeight = 0;
        foreach (TableTask task in taskList)
        {
            if (!currentGroup.Contains(task.group))
            {
                groupWeight += task.weight;
                // An eligible group's weight is the sum of its tasks' weights.
                groupRange[task.group] = (groupRange.ContainsKey(task.group) ? groupRange[task.group] : 0) + task.weight;
            }
        }
        // Cumulative walk: with group A at weight 3 visited before group B at weight 5, the draw
        // is 0 to 7, where 0 to 2 picks A and 3 to 7 picks B. If no group is eligible,
        // selectGroupId stays 0.
        int radomGroup = UnityEngine.Random.Range(0, groupWeight);
        int selectGroupId = 0;
        int cumulativeGroupWeight = 0;
        foreach (KeyValuePair<int, int> item in groupRange)
        {
            cumulativeGroupWeight += item.Value;
            if (cumulativeGroupWeight > radomGroup)
            {
                selectGroupId = item.Key;
                break;
            }
        }

        // random task
        Dictionary<int, int> taskRange = new Dictionary<int, int>();
        int taskWeight = 0;
        foreach (TableTask task in taskList)
        {
            if (task.group == selectGroupId)
            {
                taskWeight += task.weight;
                // Stores the running total, not the task's own weight, so the first entry above
                // the draw wins with a chance in proportion to its weight.
                taskRange[task.id] = taskWeight;
            }
        }

        // If no task matches, the draw is 0, no entry qualifies and the slot keeps its current id.
        int taskRandom = UnityEngine.Random.Range(0, taskWeight);
        foreach (KeyValuePair<int, int> item in taskRange)
        {
            if (item.Value > taskRandom)
            {
                SetTaskId(index, item.Key);
                break;
            }
        }
    }

    // return taskId, 0 for failed
    public int RefreshSingleTask(int index)
    {
        // Swaps the slot to a different task of the same group by weight; when the group has no
        // other valid task the slot is left as it is.
        int taskId = 0;
        TableTask oldTask = GetTaskByIndex(index);
        if (oldTask != null)
        {
            List<TableTask> taskList = GetValidTaskList();

            Dictionary<int, int> taskRange = new Dictionary<int, int>();
            int taskWeight = 0;
            foreach (TableTask task in taskList)
            {
                if (task.group == oldTask.group && task.id != oldTask.id)
                {
                    taskWeight += task.weight;
                    taskRange[task.id] = taskWeight;
                }
            }

            int taskRandom = UnityEngine.Random.Range(0, taskWeight);
            foreach (KeyValuePair<int, int> item in taskRange)
            {
                if (item.Value > taskRandom)
                {
                    SetTaskId(index, item.Key);
                    taskId = item.Key;
                    StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
                    // A newly assigned task starts at zero progress and not received.
                    task.taskProgress[index] = 0;
                    task.tastReceived[index] = 0;
                    task.IsDirty = true;
                    break;
                }
            }
        }
        return taskId;
    }

    // return taskId, 0 for failed
    public int RefreshSingleTaskEx(int index)
    {
        // Unlike RefreshSingleTask, the pick is uniform over all valid tasks whose id is in no
        // slot, with no regard to weight or group.
        int taskId = 0;
        StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        List<int> taskIdList = task.taskId;
        List<TableTask> taskList = GetValidTaskList();

        List<TableTask> newTaskList = new List<TableTask>();
        foreach (TableTask t in taskList)
        {
            if (!taskIdList.Contains(t.id))
            {
                newTaskList.Add(t);
            }
        }
        // Returns 0 and changes nothing when every valid task is already in a slot.
        if (newTaskList.Count == 0)
        {
            return taskId;
        }

        int newIndex = UnityEngine.Random.Range(0, newTaskList.Count);
        TableTask newTask = newTaskList[newIndex];
        taskId = newTask.id;
        SetTaskId(index, taskId);
        StorageTask newStorageTask = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        newStorageTask.taskProgress[index] = 0;
        newStorageTask.tastReceived[index] = 0;
        newStorageTask.IsDirty = true;
        
        return taskId;
    }

    /// <summary>
    /// Weight 0 removes a task from every draw; a limit other than -1 keeps the task only when
    /// TaskManager.IsVaild accepts its map, level and limit code.
    /// </summary>
    public List<TableTask> GetValidTaskList()
    {
        List<TableTask> taskList = TableManager.GetTaskList();
        List<TableTask> validTaskList = new List<TableTask>();
        foreach (TableTask task in taskList)
        {
            if (task.weight == 0)
            {
                continue;
            }
            if (task.limit != -1)
            {
                if (Singleton<TaskManager>.Instance.IsVaild(task.limitInfo.mapId, task.limitInfo.levelId, task.limit))
                {
                    validTaskList.Add(task);
                }
            }
            else
            {
                validTaskList.Add(task);
            }
        }
        return validTaskList;
    }

    /// <summary>
    /// Writing any id clears the read and bonus flags and the slot's notification progress. Stored
    /// progress is not reset here; the single-slot refreshes reset it themselves and
    /// ResetTaskStorage does it for full rerolls.
    /// </summary>
    public void SetTaskId(int index, int taskId)
    {
        StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        task.taskId[index] = taskId;
        task.currentTaskRead = 0;
        task.bonusFlag = 0;
        task.IsDirty = true;

        ResetLastNotifyPorgress(index);
        ResetCurrentProgress(index);
        TableTask t = TableManager.GetTaskByID(taskId);
        if (t != null)
        {
            TableTaskRule taskRule = TableManager.GetTaskRuleByID(t.taskid);
            if (taskRule != null)
            {
                // For this task type, the level-time window starts when the task is assigned.
                if (taskRule.taskType == EnumTaskType.completeLvIn12Hour.ToString())
                {
                    Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
                    storage.task.lasLvTime = (int)Utils.TotalSeconds();
                }
                if (taskRule.taskType == EnumTaskType.keepOnline.ToString())
                {
                    // Turns on the online timer in TaskManager and restarts its count.
                    Singleton<TaskManager>.Instance.SetHaveOnlineTask();
                    Singleton<TaskManager>.Instance.SetTaskOnlineTime(t.count);
                }
            }
        }
    }

    public void SetTaskRead()
    {
        StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        task.currentTaskRead = 1;
        EventManager.Instance.Trigger<DailyTaskProgressEvent>().Data(true).Trigger();
    }

    /// <summary>
    /// Returns null for an index past the stored list, which includes an empty list before the
    /// first roll.
    /// </summary>
    public TableTask GetTaskByIndex(int index)
    {
        TableTask table = null;
        StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        if (task.taskId.Count > 0 && index < task.taskId.Count)
        {
            int taskId = task.taskId[index];
            table = TableManager.GetTaskByID(taskId);
        }
        return table;
    }

    public int GetTaskProgressByIndex(int index)
    {
        StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        if (task.taskId.Count > 0 && index < task.taskId.Count)
        {
            return task.taskProgress[index];
        }
        return 0;
    }

    public void ClearTask()
    {
        RefreshTask();
    }

    /// <summary>
    /// False when the slot has no task; otherwise the task is complete once progress reaches its
    /// count.
    /// </summary>
    public bool IsTaskComplete(int index)
    {
        int progress = GetTaskProgressByIndex(index);
        TableTask table = GetTaskByIndex(index);
        if (table != null)
        {
            return progress >= table.count;
        }
        return false;
    }

    public bool IsTaskReceivedReward(int index)
    {
        StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        if (task.tastReceived.Count > 0 && index < task.tastReceived.Count)
        {
            // Received is stored as 1; any other value counts as not received.
            return task.tastReceived[index] == 1;
        }
        return false;
    }

    public bool IsCurrentTaskRead()
    {
        StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        return task.currentTaskRead == 1;
    }

    /// <summary>
    /// True if any slot is complete but its reward has not been collected.
    /// </summary>
    public bool IsTaskCompleteNoReceived()
    {
        bool complete = false;
        for (int i = 0; i < QuestsMaxCount; i++)
        {
            if (IsTaskComplete(i) && !IsTaskReceivedReward(i))
            {
                complete = true;
                break;
            }
        }
        return complete;
    }

    public void SetTaskReceivedReward(int index)
    {
        StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        // Out-of-range indexes are ignored.
        if (task.tastReceived.Count > 0 && index < task.tastReceived.Count)
        {
            task.tastReceived[index] = 1;
            task.IsDirty = true;
        }
    }

    /// <summary>
    /// Adds the count and clamps at maxCount, so progress 8 plus 5 with a count of 10 becomes 10.
    /// The values before and after go to the in-memory dictionaries for notifications.
    /// </summary>
    void AddTaskPregress(int index, int count, int maxCount)
    {
        StorageTask task = SingletonPersistent<StorageManager>.Instance.GetStorage().task;
        if (task.taskId.Count > 0 && index < task.taskId.Count)
        {
            int lastProgress = task.taskProgress[index];
            task._taskProgress[index] += count;
            task._taskProgress[index] = Mathf.Min(task._taskProgress[index], maxCount);
            AddTaskId(index, lastProgress, task._taskProgress[index]);
            EventManager.Instance.Trigger<DailyTaskProgressEvent>().Data(false).Trigger();
            Singleton<TaskManager>.Instance.SetDailyTaskIsChange();
        }
    }

    /// <summary>
    /// Only the first slot whose rule matches the event type is looked at, and the loop stops there
    /// even if that task is already complete, so a second slot of the same type gets no progress.
    /// </summary>
    public void AddTaskProgress(EnumTaskType taskType, int count)
    {
        for (int i = 0; i < QuestsMaxCount; i++)
        {
            TableTask table = GetTaskByIndex(i);
            if (table != null)
            {
                TableTaskRule taskRule = TableManager.GetTaskRuleByID(table.taskid);
                if (taskRule != null && taskRule.taskType == taskType.ToString())
                {
                    if (!IsTaskComplete(i))
                    {
                        AddTaskPregress(i, count, table.count);
                        EventManager.Instance.Trigger<TaskEventRefresh>().Data(taskType).TriggerInMainThread();
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// When a keepOnline task is found, this also resets TaskManager's online timer.
    /// </summary>
    public bool IsHaveOnlineTask()
    {
        bool isHaveOnlineTask = false;
        for (int i = 0; i < QuestsMaxCount; i++)
        {
            TableTask table = GetTaskByIndex(i);
            if (table != null)
            {
                TableTaskRule taskRule = TableManager.GetTaskRuleByID(table.taskid);
                if (taskRule != null && taskRule.taskType == EnumTaskType.keepOnline.ToString())
                {
                    isHaveOnlineTask = true;
                    Singleton<TaskManager>.Instance.SetTaskOnlineTime(table.count);
                    break;
                }
            }
        }
        return isHaveOnlineTask;
    }

    // not save to disk
    public void AddTaskId(int index, int lastProgress, int currentProgress)
    {
        // Inserts or overwrites the progress before and after an increase for this slot.
        if (m_LastProgress.ContainsKey(index))
        {
            m_LastProgress[index] = lastProgress;
        }
        else
        {
            m_LastProgress.Add(index, lastProgress);
        }

        if (m_CurrentProgress.ContainsKey(index))
        {
            m_CurrentProgress[index] = currentProgress;
        }
        else
        {
            m_CurrentProgress.Add(index, currentProgress);
        }
    }

    public void SetLastNotifyProgress(int index, int progress)
    {
        if (m_LastProgress.ContainsKey(index))
        {
            m_LastProgress[index] = progress;
        }
        else
        {
            m_LastProgress.Add(index, progress);
        }
    }

    /// <summary>
    /// An unknown slot reports 0, which is also what a slot reports after a task swap removes its
    /// entries.
    /// </summary>
    public int GetLastNotifyProgress(int index)
    {
        if (m_LastProgress.ContainsKey(index))
        {
            return m_LastProgress[index];
        }

        return 0;
    }

    public int GetCurrentProgress(int index)
    {
        if (m_CurrentProgress.ContainsKey(index))
        {
            return m_CurrentProgress[index];
        }

        return 0;
    }

    /// <summary>
    /// Runs when a slot gets a new task, so old notification values do not carry over.
    /// </summary>
    public void ResetLastNotifyPorgress(int index)
    {
        if (m_LastProgress.ContainsKey(index))
        {
            m_LastProgress.Remove(index);
        }
    }

    public void ResetCurrentProgress(int index)
    {
        if (m_CurrentProgress.ContainsKey(index))
        {
            m_CurrentProgress.Remove(index);
        }
    }
}
