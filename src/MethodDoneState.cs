/*
 * Holds finished food and counts down to burning when a Burn state follows. Entering calls
 * CookingDone, then shows a full red bar only if burning can happen. Each tick lowers the bar by
 * elapsed time over BurnTime and requests the next state once it runs out.
 */
using UnityEngine;

/// <summary>
/// 完成: 产出食物。之后还有烧焦状态时, 食物BurnTime秒内没被取走就会烧焦
/// (红色进度条倒数; 超级厨具道具生效时不会烧焦)。
/// </summary>
public class MethodDoneState : MethodState
{
    public override MethodStateType GetCurrentStateType()
    {
        return MethodStateType.Done;
    }

    bool CanBurn(Methods methods)
    {
        // Burning needs a Burn entry right after this one in stateList, no super state, and food
        // still waiting to be taken.
        int next = methods.stateIndex + 1;
        return next < methods.stateList.Count && methods.stateList[next] == MethodStateType.Burn
            && !methods.content.IsSupperState && methods.HaveOutput();
    }

    public override void OnEnter(Methods methods)
    {
        methods.ElapsedTime = 0;
        methods.CookingDone();
        // Returns when this is no longer the method's current state after CookingDone, leaving the
        // progress bar to that state.
        if (methods.state != this)
        {
            return;
        }
        if (CanBurn(methods))
        {
            methods.content.ProgressColor = Color.red;
            methods.content.ProgressValue = 1;
            methods.content.ProgressActive = true;
        }
        else
        {
            methods.content.ProgressActive = false;
        }
    }

    public override void OnExecute(Methods methods, float dt)
    {
        if (!IsCurrent(methods) || !CanBurn(methods))
        {
            return;
        }
        methods.ElapsedTime += dt;
        // With BurnTime 5 and 2 seconds elapsed the bar shows 0.6; a BurnTime of 0 or less shows
        // 0.
        methods.content.ProgressValue = methods.BurnTime > 0 ? Mathf.Max(0f, 1f - methods.ElapsedTime / methods.BurnTime) : 0f;
        if (methods.ElapsedTime >= methods.BurnTime)
        {
            methods.ChangeToNextState();
        }
    }

    public override void OnExit(Methods methods)
    {
        methods.content.ProgressActive = false;
    }
}
