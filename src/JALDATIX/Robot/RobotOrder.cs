/*
 * Represents one robot order: a task list plus the cookers locked for the whole order. A cooker
 * counts as busy if it is locked or if any task reports it busy. Clean drops both the tasks and
 * the locks.
 */
using System.Collections.Generic;

namespace JALDATIX.Robot
{
    /// <summary>
    /// 机器人要完成的一个订单: 按顺序执行的任务列表, 以及在订单完成前不能被别的任务使用的厨具。
    /// </summary>
    public class RobotOrder
    {
        protected List<RobotTask> m_Tasks = new List<RobotTask>();
        protected List<Content> m_AtomicityCookers = new List<Content>();

        /// 插入到最前面, 作为当前任务的前置任务先执行
        public void InsertTask(RobotTask task)
        {
            // Index 0 means that with tasks [B], inserting A gives [A, B]; a later insert goes
            // before A.
            m_Tasks.Insert(0, task);
        }

        public void LockAtomicityCooker(Content cooker)
        {
            // Locking the same cooker twice keeps one entry; only Clean releases the locks.
            if (!m_AtomicityCookers.Contains(cooker))
            {
                m_AtomicityCookers.Add(cooker);
            }
        }

        public bool IsCookerBusy(Content cooker)
        {
            if (m_AtomicityCookers.Contains(cooker))
            {
                return true;
            }
            for (int i = 0; i < m_Tasks.Count; i++)
            {
                if (m_Tasks[i].IsCookerBusy(cooker))
                {
                    return true;
                }
            }
            return false;
        }

        public void Clean()
        {
            m_Tasks.Clear();
            m_AtomicityCookers.Clear();
        }
    }
}
