using UnityEngine;

public class LevelCheckoutState : LevelState
{
    private bool buyExtra;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="LevelCheckoutState"/> class.
    /// </summary>
    /// <param name="level">Level.</param>
    public LevelCheckoutState(LevelManager level) : base(level)
    {
    }

    /// <summary>
    /// Raises the enter event.
    /// </summary>
    public override void OnEnter()
    {
        GameBehaviour behaviour = level.GetGameBehaviour();
        behaviour.OnGameEnd();  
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
        //for bill extra
        if (!buyExtra && level.IsAllBillClaimed())
        {
            OnFin();
        }
    }

    /// <summary>
    /// Raises the fin event.
    /// </summary>
    private void OnFin()
    {
        LevelResult levelResult = level.GetGameBehaviour().GetLevelResult();
        if (levelResult.NeedExtra)
        {
            buyExtra = true;
            //弹出加座位对话框
            UIManager.Instance.OpenPopWindow("Level/Prefabs/more_quest");
        }
        else
        {
            level.ChangeState(new LevelCelebrateState(level));
        }
    }
}
