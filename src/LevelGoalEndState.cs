using UnityEngine;

public class LevelGoalEndState : LevelState
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LevelGoalEndState"/> class.
    /// </summary>
    /// <param name="level">Level.</param>
    public LevelGoalEndState(LevelManager level) : base(level)
    {
    }

    /// <summary>
    /// Raises the enter event.
    /// </summary>
    public override void OnEnter()
    {
        LevelManager.Instance.levelPreLoader.GetLevelUI("Level/Prefabs/goal", (GameObject goal) =>
        {
            UIManager.Instance.OpenPopWindow(goal, LevelGoalController.GoalType.ShowComplete);
        });
    }
}
