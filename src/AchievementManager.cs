/*
 * Updates and queries saved achievement progress, matched to table entries by achievement id.
 * AddTaskProgress adds a count to every achievement whose task rule type equals the given task
 * type's name, creating saved records as needed and firing a progress event for each match.
 * SetTaskProgress forces every achievement to a given step with its target reached.
 * IsTaskCompleteTarget reports whether any achievement has a reward ready to collect, which the
 * popup uses for its red dot.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager
{
    public void AddTaskProgress(EnumTaskType taskType, int count, int mapId, int levelId)
    {
        StorageAchieve achieve = StorageManager.Instance.GetStorage().achieve;

        List<TableAchievement> achieveList = TableManager.GetAchievementList();
        for (int i = 0; i < achieveList.Count; ++i)
        {
            TableTaskRule taskTableItem = TableManager.GetTaskRuleByID(achieveList[i].taskId);

            // Matching is by string, comparing the enum's name with the rule's taskType.
            if (taskTableItem.taskType == taskType.ToString())
            {
                StorageAchieveItem storageItem = Utils.ArrayFind(achieve.steps, (obj) => { return obj.id == achieveList[i].id; });

                if (storageItem == null)
                {
                    // For completeLvIn12Hour no record is created, and an existing record is reset
                    // to step 0 and value 0 right after the count is added, so that count never
                    // accumulates.
                    if(taskType == EnumTaskType.completeLvIn12Hour)
                    {
                        continue;
                    }
                    storageItem = new StorageAchieveItem() { _id = achieveList[i].id, _step = 0, _v = 0 };
                    achieve._steps = Utils.ArrayAdd(achieve.steps, storageItem);
                }
                storageItem._v += count;

                if (taskType == EnumTaskType.completeLvIn12Hour)
                {                    
                    storageItem._v = 0;
                    storageItem._step = 0;
                }

                // The event and the change flag fire once per matching achievement, including the
                // reset case.
                EventManager.Instance.Trigger<DailyTaskProgressEvent>().Data(false).Trigger();
                TaskManager.Instance.SetAchievementIsChange();
            }
        }
    }

    /// <summary>
    /// target must be a valid step index for every achievement's targets array; each record ends at
    /// that step with v equal to its target, so it is immediately collectable.
    /// </summary>
    public void SetTaskProgress(int target)
    {
        StorageAchieve achieve = StorageManager.Instance.GetStorage().achieve;

        List<TableAchievement> achieveList = TableManager.GetAchievementList();
        for (int i =0; i < achieveList.Count; ++ i)
        {
            StorageAchieveItem storageItem = Utils.ArrayFind(achieve.steps, (obj) => { return obj.id == achieveList[i].id; });

            if (storageItem == null)
            {
                storageItem = new StorageAchieveItem() { id = achieveList[i].id, step = target, v = 0 };
                achieve.steps = Utils.ArrayAdd(achieve.steps, storageItem);
            }
            storageItem.step = target;
            storageItem.v= achieveList[i].targets[target];
        }
    }

    public bool IsTaskCompleteTarget()
    {
        StorageAchieve achieve = StorageManager.Instance.GetStorage().achieve;

        List<TableAchievement> achieveList = TableManager.GetAchievementList();
        for (int i = 0; i < achieveList.Count; ++i)
        {
            StorageAchieveItem storageItem = Utils.ArrayFind(achieve.steps, (obj) => { return obj.id == achieveList[i].id; });

            if (storageItem == null)
            {
                // Achievements with no saved record, or with every step done, are skipped.
                continue;
            }

            int currentStep = storageItem.step;
            if (currentStep >= achieveList[i].targets.Length)
            {
                continue;
            }

            int v = storageItem.v;
            int minValue = Mathf.Min(v, achieveList[i].targets[currentStep]);
            int maxValue = achieveList[i].targets[currentStep];

            bool canCollect = (v >= maxValue && currentStep < achieveList[i].targets.Length);
            // Returns on the first collectable achievement; false means none in the table are.
            if(canCollect)
                return true;
        }

        return false;
    }
}
