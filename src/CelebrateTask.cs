/*
 * Waiter task that fires onCelebrateBegan, then plays the win or loss animation with
 * onCelebrateEnded as its callback, succeeding at once.
 */
using System;

/// 关卡结束时服务员原地庆祝(或沮丧)
public class CelebrateTask : BasicTask
{
    private bool isVictory;

    public Action onCelebrateBegan;
    public Action onCelebrateEnded;

    public CelebrateTask(Waiter executor, bool isVictory) : base(executor)
    {
        this.isVictory = isVictory;
    }

    public override TaskResult Start()
    {
        if (onCelebrateBegan != null)
        {
            onCelebrateBegan();
        }
        executor.Celebrate(isVictory, onCelebrateEnded);
        return TaskResult.SUCCESS;
    }
}
