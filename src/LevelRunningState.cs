using UnityEngine;

public class LevelRunningState : LevelState
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LevelRunningState"/> class.
    /// </summary>
    /// <param name="level">Level.</param>
    public LevelRunningState(LevelManager level) : base(level)
    {
    }

    /// <summary>
    /// Raises the enter event.
    /// </summary>
    public override void OnEnter()
    {
        GameBehaviour gameBehaviour = level.GetGameBehaviour();
        if (gameBehaviour != null)
        {
            gameBehaviour.OnGameStart();
        }
        level.GestureEnable = true;
        level.StartGuide();
    }

    /// <summary>
    /// Raises the execute event.
    /// </summary>
    /// <param name="dt">Dt.</param>
    public override void OnExecute(float dt)
    {
        //Update every content
        level.ContentUpdate(dt);

        GameBehaviour gameBehaviour = level.GetGameBehaviour();
        if (gameBehaviour != null)
        {
            gameBehaviour.GetLevelHeadLeftController().UpdateUI();

            if (gameBehaviour.GetLevelResult().CheckGameTargetFalse())
            {
                //Jump to target fail
                level.ChangeState(new LevelTargetFailState(level));
            }
            else if (gameBehaviour.CheckGameEnd())
            {
                level.ChangeState(new LevelForceLeaveState(level));
            }
        }
    }

    public override void OnExit()
    {
    }

    /// <summary>
    /// Determines whether this instance is level running.
    /// </summary>
    /// <returns><c>true</c> if this instance is level running; otherwise, <c>false</c>.</returns>
    public override bool IsGameRunning()
    {
        return true;
    }
}
