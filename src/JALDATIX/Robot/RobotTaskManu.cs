/*
 * Reuses the base cooker search. Its end test is always true, so it starts and finishes in a
 * single Step.
 */
using UnityEngine;

namespace JALDATIX.Robot
{
    public class RobotTaskManu : RobotTask
    {
        public RobotTaskManu()
        {
        }
        protected override Content FindTriggerCooker()
        {
            return base.FindTriggerCooker();
        }
        protected override bool IsTriggerEnded()
        {
            return true;
        }
    }
}
