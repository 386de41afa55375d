/// 备料: 多种食材的工序等待食材放齐(放齐时由Methods切换到烹饪)
public class MethodPrepareState : MethodState
{
    public override MethodStateType GetCurrentStateType()
    {
        return MethodStateType.Prepare;
    }

    public override void OnEnter(Methods methods)
    {
        // Unlike the other states here, entering does not zero ElapsedTime or touch the progress
        // bar.
        methods.CookPrepare();
    }
}
