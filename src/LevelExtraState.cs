using UnityEngine;

public class LevelExtraState : LevelRunningState
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LevelExtraState"/> class.
    /// </summary>
    /// <param name="level">Level.</param>
    public LevelExtraState(LevelManager level) : base(level)
    {
    }

    /// <summary>
    /// Raises the enter event.
    /// </summary>
    public override void OnEnter()
    {
        level.GestureEnable = true;
        GameBehaviour gameBehaviour = level.GetGameBehaviour();
        if (gameBehaviour != null)
        {
            gameBehaviour.OnGameCustomerResume();
            gameBehaviour.OnGameTimeLineResume();
        }
    }
}
