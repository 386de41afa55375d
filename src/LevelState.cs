using UnityEngine;

public class LevelState
{
    /// <summary>
    /// The level.
    /// </summary>
    protected LevelManager level;


    /// <summary>
    /// Initializes a new instance of the <see cref="T:LevelState"/> class.
    /// </summary>
    /// <param name="level">Level.</param>
    public LevelState(LevelManager level)
    {
        this.level = level;
    }


    /// <summary>
    /// Raises the enter event.
    /// </summary>
    public virtual void OnEnter()
    {
    }

    /// <summary>
    /// Raises the exit event.
    /// </summary>
    public virtual void OnExit()
    {
    }

    /// <summary>
    /// Raises the execute event.
    /// </summary>
    /// <param name="dt">Dt.</param>
    public virtual void OnExecute(float dt)
    {
    }

    /// <summary>
    /// Determines whether this instance is level running.
    /// </summary>
    /// <returns><c>true</c> if this instance is level running; otherwise, <c>false</c>.</returns>
    public virtual bool IsGameRunning()
    {
        return false;
    }
}
