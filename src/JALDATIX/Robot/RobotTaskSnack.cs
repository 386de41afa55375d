/*
 * Handles FastFood and Exchange methods. It uses the base search, but only while RobotManager has
 * an operation slot free. Finishing depends on the weight-driven check, and OpCount rises on start
 * and falls on end.
 */
using UnityEngine;

namespace JALDATIX.Robot
{
    public class RobotTaskSnack : RobotTask
    {
        protected override Content FindTriggerCooker()
        {
            if(RobotManager.Instance.HasAvailableOp)
            {
                return base.FindTriggerCooker();
            }
            return null;
        }
        protected override bool IsTriggerEnded()
        {
            return IsWeightDrivedEnded();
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
