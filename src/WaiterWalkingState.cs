/*
 * After the walk the waiter goes back to idle and the task is started, or cleaned when no path
 * existed; a task that is already cleaned is left alone.
 */
using System.Collections.Generic;

/// 沿A*路径走到最近的目标格子, 到达后执行任务并回到空闲
public class WaiterWalkingState : WaiterState
{
    private List<Tile2> endPoints;
    private BasicTask task;
    private bool hasPath;

    public WaiterWalkingState(List<Tile2> endPoints, BasicTask task = null)
    {
        this.endPoints = endPoints;
        this.task = task;
    }

    public override void OnEnter(Waiter waiter)
    {
        waiter.walkingTime = 0;
        // There is no path when the list is null or empty or FindPath fails; Update then ends the
        // walk on its first call.
        hasPath = endPoints != null && endPoints.Count > 0 && waiter.FindPath(endPoints);
    }

    public override void Update(Waiter waiter, float dt)
    {
        // False from WalkStep means the walk goes on.
        if (hasPath && !waiter.WalkStep(dt))
        {
            return;
        }

        waiter.ChangeState(new WaiterIdleState());
        if (task != null && !task.IsCleaned)
        {
            if (hasPath)
            {
                task.Start();
            }
            else
            {
                task.Clean();
            }
        }
        waiter.ClearCurrentTask();
    }
}
