/// 工序(Methods)的状态, 由Methods.Update驱动
public abstract class MethodState
{
    /// <summary>
    /// Reports which MethodStateType this state stands for.
    /// </summary>
    public abstract MethodStateType GetCurrentStateType();

    public virtual void OnEnter(Methods methods)
    {
    }

    public virtual void OnExit(Methods methods)
    {
    }

    public virtual void OnExecute(Methods methods, float dt)
    {
    }

    /// 本状态仍是当前状态且没有待切换的状态
    protected bool IsCurrent(Methods methods)
    {
        // Cooking, Done and Idle check this before advancing, so a pending switch is not requested
        // twice.
        return methods.state == this && methods.nextState == this;
    }
}
