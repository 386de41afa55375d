/// 空闲: 取出下一个任务, 走向它的服务格子
public class WaiterIdleState : WaiterState
{
    public override void Update(Waiter waiter, float dt)
    {
        // With no queued task nothing changes, and the waiter stays idle.
        BasicTask task = waiter.DequeueTask();
        if (task != null)
        {
            waiter.ChangeState(new WaiterWalkingState(task.GetServiceTiles(), task));
        }
    }
}
