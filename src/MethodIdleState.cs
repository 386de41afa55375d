/// 空闲: 等待服务员操作; 自动开始的工序直接进入下一状态
public class MethodIdleState : MethodState
{
    public override MethodStateType GetCurrentStateType()
    {
        return MethodStateType.Idle;
    }

    public override void OnEnter(Methods methods)
    {
        // Any bar left over from the previous cycle is hidden.
        methods.ElapsedTime = 0;
        methods.content.ProgressActive = false;
    }

    public override void OnExecute(Methods methods, float dt)
    {
        // Auto-start methods leave Idle on their first tick, unless a switch is already pending.
        if (methods.IsAutoStart() && IsCurrent(methods))
        {
            methods.ChangeToNextState();
        }
    }
}
