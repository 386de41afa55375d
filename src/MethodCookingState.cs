/*
 * Cooking timer. Entering zeroes the time and shows an empty green bar. Each tick fills the bar
 * with elapsed time over CookTime and requests the next state once that time is reached. Leaving
 * hides the bar.
 */
using UnityEngine;

/// 烹饪: 计时CookTime秒, 进度条为绿色
public class MethodCookingState : MethodState
{
    public override MethodStateType GetCurrentStateType()
    {
        return MethodStateType.Cooking;
    }

    public override void OnEnter(Methods methods)
    {
        methods.ElapsedTime = 0;
        methods.CookStart();
        methods.content.ProgressColor = Color.green;
        methods.content.ProgressValue = 0;
        methods.content.ProgressActive = true;
    }

    public override void OnExecute(Methods methods, float dt)
    {
        // A switch is already pending, so the timer stops and no second switch is requested.
        if (!IsCurrent(methods))
        {
            return;
        }
        methods.ElapsedTime += dt;
        methods.Cooking(dt);
        // A CookTime of 0 or less shows a full bar; with CookTime 4 and 1 second elapsed the bar
        // shows 0.25.
        methods.content.ProgressValue = methods.CookTime > 0 ? Mathf.Min(1f, methods.ElapsedTime / methods.CookTime) : 1f;
        if (methods.ElapsedTime >= methods.CookTime)
        {
            methods.ChangeToNextState();
        }
    }

    public override void OnExit(Methods methods)
    {
        methods.content.ProgressActive = false;
    }
}
