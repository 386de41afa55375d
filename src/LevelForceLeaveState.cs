using UnityEngine;

public class LevelForceLeaveState : LevelState
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LevelForceLeaveState"/> class.
    /// </summary>
    /// <param name="level">Level.</param>
    public LevelForceLeaveState(LevelManager level) : base(level)
    {
    }

    /// <summary>
    /// Raises the enter event.
    /// </summary>
    public override void OnEnter()
    {
        GameBehaviour behaviour = level.GetGameBehaviour();
        behaviour.OnGameTimeLinePause();
        behaviour.OnGameCustomerPause();
        behaviour.ForceAllCustomerLeave();

        level.GestureEnable = false;
        level.AbortGuide();
    }

    public override void OnExit()
    {
    }

    /// <summary>
    /// Raises the execute event.
    /// </summary>
    /// <param name="dt">Dt.</param>
    public override void OnExecute(float dt)
    {
        GameBehaviour behaviour = level.GetGameBehaviour();
        if (behaviour.IsAllCustomerLeaved())
        {
            level.ChangeState(new LevelCheckoutState(level));
        }
    }
}
