/*
 * A robot task automates one recipe method on behalf of a RobotOrder master. Step moves the task
 * from Idle to Doing to Done. In Idle it looks for a cooker through FindTriggerCooker and claims
 * it with OnStarted. In Doing it polls IsTriggerEnded, and OnEnded then releases the cooker.
 * Subclasses override the search and the end test, and Create picks the subclass from the method
 * type. The cookers a task holds are reported by IsCookerBusy, and the search skips cookers that
 * RobotManager reports as busy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALDATIX.Robot
{
    public class RobotTask : System.Object
    {
        public enum RT_State
        {
            Idle,
            Doing,
            Done,
        }

        public TableMethods    method;
        public RobotOrder      master;
        protected RT_State     m_State = RT_State.Idle;
        protected Content      m_Cooker = null;
        protected Content      m_AtomicityCooker = null;
        protected bool         isDriveByWeight = false;

        public RobotTask()
        {
        }
        /// <summary>
        /// Returns true when this call changed the state. Both checks run in the same call, so a
        /// task whose end test is already true, as in RobotTaskManu, goes from Idle to Done in one
        /// Step. A Done task matches neither branch and never moves again.
        /// </summary>
        public bool Step()
        {
            bool bRet = false;
            if(m_State == RT_State.Idle)
            {
                Content cooker = FindTriggerCooker();
                if(cooker != null)
                {
                    OnStarted(cooker);
                    bRet = true;
                }
            }

            if(m_State == RT_State.Doing && IsTriggerEnded())
            {
                OnEnded();
                bRet = true;
            }
            return bRet;
        }
        public virtual bool IsCookerBusy(Content cooker)
        {
            if(m_Cooker == cooker || m_AtomicityCooker == cooker)
            {
                return true;
            }
            return false;
        }
        #region ANCHOR virtual
        protected virtual Content FindTriggerCooker()
        {
            // Returns the first cooker for this method that can start and is not busy. When there
            // is none it returns null, and the task stays Idle and retries on the next Step.
            List<Content> allCooker = LevelManager.Instance.GetMap().FindCookerByMethod(method.id);
            if(allCooker != null && allCooker.Count > 0)
            {
                for(int i = 0; i < allCooker.Count; i++)
                {
                    if(allCooker[i].CanStart() && !RobotManager.Instance.IsCookerBusy(allCooker[i]))
                    {
                        return allCooker[i];
                    }
                }
            }
            return null;
        }
        protected virtual bool IsTriggerEnded()
        {
            // The base end test never succeeds, so a plain RobotTask stays in Doing.
            return false;
        }
        #endregion ANCHOR virtual

        /// <summary>
        /// A task with no cooker, or whose cooker is not weight-driven, counts as ended. Otherwise
        /// the cooker's next method is built if it is missing. If that method's output matches this
        /// task by method id or by output, the cooker is locked on the master. If not, the task
        /// looks for a method with the same target output that takes the cooker's output as an
        /// input. For example, material 5 with target output 9 finds a method whose outputs are 9
        /// and whose inputs contain 5. That method becomes an inserted follow-up task bound to the
        /// same cooker.
        /// </summary>
        protected bool IsWeightDrivedEnded()
        {
            if(m_Cooker != null && m_Cooker.IsWeightDrived())
            {
                if(m_Cooker.nextMethod == null)
                {
                    m_Cooker.MakeMethodByWeight();
                }
                if(m_Cooker.nextMethod != null && m_Cooker.nextMethod.HaveOutput())
                {
                    if(m_Cooker.nextMethod.id == method.id || (m_Cooker.nextMethod.OutputId == method.outputs))
                    {
                        master.LockAtomicityCooker(m_Cooker);
                        return true;
                    }

                    int material = m_Cooker.nextMethod.OutputId;

                    MapTableManager mapTableManager = MainDataManager.Instance.CurrentMapTableMan;
                    TableMethods matterMethod = mapTableManager.GetMethods(delegate(TableMethods item) {
                        return item.outputs == method.outputs && Utils.ArrayFindIndex(item.inputs, (int inputId) => {
                            return inputId == material;
                        }) >= 0;
                    });
                    if(matterMethod != null)
                    {
                        RobotTask task = RobotTask.Create(matterMethod, master);
                        master.InsertTask(task);
                        task.AddAtomicity(m_Cooker);
                        return true;
                    }
                    else
                    {
                        Debug.LogFormat("Error: weight drived method NOT found. output[{0}] != target[{1}]", material, method.id);
                    }
                }
                // Ends up here when the next method has no output yet or no follow-up method was
                // found, so the task stays in Doing and is checked again.
                return false;
            }
            return true;
        }

        public bool IsDone()
        {
            return m_State == RT_State.Done;
        }
        public virtual void OnStarted(Content content)
        {
            m_State = RT_State.Doing;
            m_Cooker = content;
            // Operates the claimed cooker by passing the cooker's own position to its area's
            // touch-ended handler.
            m_Cooker.Area.OnTouchEnded(m_Cooker.transform.position);
        }
        public virtual void OnEnded()
        {
            // Clearing both references makes IsCookerBusy stop reporting these cookers, so other
            // tasks can claim them.
            m_Cooker = null;
            m_AtomicityCooker = null;
            m_State = RT_State.Done;
        }
        public void AddAtomicity(Content cooker)
        {
            m_AtomicityCooker = cooker;
        }
        public static RobotTask Create(TableMethods method, RobotOrder master)
        {
            RobotTask task = null;
            // FastFood and Exchange share RobotTaskSnack. Unknown types get the base RobotTask,
            // whose end test never succeeds.
            switch(method.type)
            {
                case (int)MethodsType.Auto:
                    task = new RobotTaskAuto();
                    break;
                case (int)MethodsType.Manu:
                    task = new RobotTaskManu();
                    break;
                case (int)MethodsType.FastFood:
                case (int)MethodsType.Exchange:
                    task = new RobotTaskSnack();
                    break;
                case (int)MethodsType.Cook:
                    task = new RobotTaskCook();
                    break;
                case (int)MethodsType.Multi:
                    task = new RobotTaskMulti();
                    break;
                case (int)MethodsType.MultiTiled:
                    task = new RobotTaskMultiTiled();
                    break;
                default:
                    task = new RobotTask();
                    break;
            }
            task.method = method;
            task.master = master;

            return task;
        }
    }
}
