/*
 * Tracks the robot's active orders and an op counter. IsCookerBusy is true if any order has the
 * cooker locked or used by a task. HasAvailableOp compares OpCount with the current waiter's
 * foodLimit. Clean empties every order and resets OpCount to 0.
 */
using System.Collections.Generic;

namespace JALDATIX.Robot
{
    /// <summary>
    /// 自动做菜的机器人: 管理进行中的订单, 记录占用服务员双手的操作数。
    /// </summary>
    public class RobotManager : SingletonPersistent<RobotManager>
    {
        protected List<RobotOrder> m_Orders = new List<RobotOrder>();

        /// 正在进行且会让服务员拿起食物的操作数
        public int OpCount { get; set; }

        public bool HasAvailableOp
        {
            get
            {
                Waiter waiter = LevelManager.Instance != null ? LevelManager.Instance.GetWaiter() : null;
                // With no level or no waiter, no op is available; with foodLimit 2 and OpCount 2
                // the answer is false.
                return waiter != null && OpCount < waiter.foodLimit;
            }
        }

        public bool IsCookerBusy(Content cooker)
        {
            for (int i = 0; i < m_Orders.Count; i++)
            {
                if (m_Orders[i].IsCookerBusy(cooker))
                {
                    return true;
                }
            }
            return false;
        }

        public void Clean()
        {
            for (int i = 0; i < m_Orders.Count; i++)
            {
                m_Orders[i].Clean();
            }
            m_Orders.Clear();
            OpCount = 0;
        }
    }
}
