/*
 * Base of waiter tasks: subclasses override Start to act and GetServiceTiles to choose where to
 * stand, and Clean marks the task dropped. The default stands on the waiter's current tile and
 * succeeds at once.
 */
using System.Collections.Generic;

/// <summary>
/// 服务员的任务: 先走到GetServiceTiles中最近的一个格子, 到达后执行Start。
/// </summary>
public class BasicTask
{
    protected Waiter executor;
    bool m_IsCleaned = false;

    public BasicTask(Waiter executor)
    {
        this.executor = executor;
    }

    /// 已被清除的任务不再执行
    public bool IsCleaned
    {
        get { return m_IsCleaned; }
    }

    public virtual TaskResult Start()
    {
        return TaskResult.SUCCESS;
    }

    /// 默认原地执行
    public virtual List<Tile2> GetServiceTiles()
    {
        List<Tile2> tiles = new List<Tile2>();
        tiles.Add(LevelManager.Instance.GetTileByPosition(executor.Position));
        return tiles;
    }

    public virtual void Clean()
    {
        m_IsCleaned = true;
    }

    /// 统计玩家的有效操作
    protected void CheckIncValidAction()
    {
        // Skips counting when no level or statistics object exists.
        if (LevelManager.Instance != null && LevelManager.Instance.StatisticData != null)
        {
            LevelManager.Instance.StatisticData.valid_action++;
        }
    }
}
