/*
 * Final level state. It stops pending customer bills, hides the header UI, then opens a curtain
 * window and, once that exists, the success or failure result pop-up. Robots are cleaned right
 * after the curtain request, without waiting for its callback.
 */
using System;
using JALDATIX.Robot;

public class LevelSettlementState : LevelState
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LevelSettlementState"/> class.
    /// </summary>
    /// <param name="level">Level.</param>
    public LevelSettlementState(LevelManager level) : base(level)
    {
    }

    /// <summary>
    /// Raises the enter event.
    /// </summary>
    public override void OnEnter()
    {
        level.AbortAllCustomerBill();
        GameBehaviour gameBehaviour = level.GetGameBehaviour();
        if (gameBehaviour != null)
        {
            gameBehaviour.HideHeaderUI();
        }

        UIManager.Instance.OpenTopWindow("Level/Prefabs/curtain", delegate (UnityEngine.GameObject curtain)
        {
            // When the result pop-up closes, the curtain's animator switches to state 1. The null
            // checks cover a curtain already destroyed or one lacking that component.
            Action<UIPopWindow> onResultWindowClosed = window =>
            {
                if (curtain != null)
                {
                    var animator = curtain.GetComponent<IntegerAnimatorController>();
                    if (animator != null)
                    {
                        animator.ChangeState(1);
                    }
                }
            };

            if (level.GetGameBehaviour().GetLevelResult().IsSuccess)
            {
                UIManager.Instance.OpenPopWindow("Level/Prefabs/level_successful", onResultWindowClosed);
            }
            else
            {
                UIManager.Instance.OpenPopWindow("Level/Prefabs/level_fail", onResultWindowClosed);
            }
        });
        SingletonPersistent<RobotManager>.Instance.Clean();
    }
}
