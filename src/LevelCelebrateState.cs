/*
 * Level state that has the waiter play a win or lose celebration and then moves on to the goal-end
 * state. Entering clears the waiter, queues a celebrate task whose began and ended callbacks point
 * back here, and swaps the music for the win or lose sound. Once the celebration begins, OnExecute
 * counts elapsed time, so the state still advances after 5.5 seconds if the ended callback has not
 * come.
 */
using UnityEngine;

public class LevelCelebrateState : LevelState
{
    private float time;
    private bool celebrating;
    private float period = 5.5f;

    /// <summary>
    /// Initializes a new instance of the <see cref="LevelCelebrateState"/> class.
    /// </summary>
    /// <param name="level">Level.</param>
    public LevelCelebrateState(LevelManager level) : base(level)
    {
    }

    /// <summary>
    /// Raises the enter event.
    /// </summary>
    public override void OnEnter()
    {
        Waiter waiter = level.GetWaiter();
        waiter.Clean();

        CelebrateTask task = new CelebrateTask(waiter, level.GetGameBehaviour().GetLevelResult().IsSuccess);
        task.onCelebrateBegan = OnWaiterCelebrateBegan;
        task.onCelebrateEnded = OnWaiterCelebrateEnded;
        waiter.AddTask(task);

        SingletonPersistent<SoundManager>.Instance.StopMusic();
        SingletonPersistent<SoundManager>.Instance.StopAllEffects();
        if (level.GetGameBehaviour().GetLevelResult().IsSuccess)
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_GameWin);
        }
        else
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_GameLose);
        }
    }

    /// <summary>
    /// Raises the execute event.
    /// </summary>
    /// <param name="dt">Dt.</param>
    public override void OnExecute(float dt)
    {
        if (celebrating)
        {
            time += dt;
            // Clearing the flag first stops later frames from calling OnFin again through this
            // timeout path.
            if (time >= period)
            {
                celebrating = false;
                OnFin();
            }
        }
    }
    
    public void OnWaiterCelebrateEnded()
    {
        OnFin();
    }
    
    public void OnWaiterCelebrateBegan()
    {
        celebrating = true;
        time = 0;

        // The extra level effect plays only on success, and a loss gets the waiter animation
        // alone.
        if (level.GetGameBehaviour().GetLevelResult().IsSuccess)
        {
            
            level.PlayCelebrateEffect();
        }
    }

    /// <summary>
    /// Raises the fin event.
    /// </summary>
    private void OnFin()
    {
        level.ChangeState(new LevelGoalEndState(level));
    }
}
