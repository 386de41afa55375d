/*
 * Handles Cook methods. It claims a cooker with no current method, or one whose method is Idle,
 * Prepare or Empty, provided it is not busy. The task ends when that method reaches Done.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALDATIX.Robot
{
    public class RobotTaskCook : RobotTask
    {
        protected override Content FindTriggerCooker()
        {
            List<Content> allCooker = LevelManager.Instance.GetMap().FindCookerByMethod(method.id);
            if(allCooker != null && allCooker.Count > 0)
            {
                for(int i = 0; i < allCooker.Count; i++)
                {
                    if(     allCooker[i].currentMethod == null
                        ||  allCooker[i].currentMethod.GetCurrentStateType() == MethodStateType.Idle
                        ||  allCooker[i].currentMethod.GetCurrentStateType() == MethodStateType.Prepare
                        ||  allCooker[i].currentMethod.GetCurrentStateType() == MethodStateType.Empty)
                    {
                        if(!RobotManager.Instance.IsCookerBusy(allCooker[i]))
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
            if(m_Cooker != null && m_Cooker.currentMethod != null && m_Cooker.currentMethod.GetCurrentStateType() == MethodStateType.Done)
            {
                return true; 
            }
            return false;
        }
        public override void OnEnded()
        {
            // This touch has to run before base.OnEnded, which sets m_Cooker to null.
            m_Cooker.Area.OnTouchEnded(m_Cooker.transform.position);
            base.OnEnded();
        }
    }
}
