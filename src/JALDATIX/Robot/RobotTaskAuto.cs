/*
 * Handles Auto methods and serves as the base of the Multi and MultiTiled tasks. It searches only
 * when RobotManager has an operation slot free, and takes a cooker whose current method already
 * has output and which is not busy. The task ends once the waiter holds the method's output.
 * OpCount goes up on start and down on end, keeping the operation count balanced across the task's
 * life.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALDATIX.Robot
{
    public class RobotTaskAuto : RobotTask
    {
        protected override Content FindTriggerCooker()
        {
            if(RobotManager.Instance.HasAvailableOp)
            {
                List<Content> allCooker = LevelManager.Instance.GetMap().FindCookerByMethod(method.id);
                if(allCooker != null && allCooker.Count > 0)
                {
                    for(int i = 0; i < allCooker.Count; i++)
                    {
                        if(allCooker[i].currentMethod != null && allCooker[i].currentMethod.HaveOutput() && !RobotManager.Instance.IsCookerBusy(allCooker[i]))
                        {
                            return allCooker[i];
                        }
                    }
                }
            }
            return null;
        }
        protected override bool IsTriggerEnded()
        {
            Waiter waiter = LevelManager.Instance.GetWaiter();
            return waiter.HasFood(method.outputs);
        }
        public override void OnStarted(Content content)
        {
            base.OnStarted(content);
            RobotManager.Instance.OpCount++;
        }
        public override void OnEnded()
        {
            base.OnEnded();
            RobotManager.Instance.OpCount--;
        }
    }
}
