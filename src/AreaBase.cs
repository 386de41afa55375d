/*
 * Wraps one cooking area's data and its cooker Content. A touch counts only if it began on the
 * cooker's collider and ended on the cooker, and only while the cooker exists, is unlocked and has
 * methods. It then queues a DiamondTask for a diamond cooker, or a CookTask otherwise, on the
 * level's waiter. RefreshSortedOrder sets the cooker's draw order from its tile.
 */
using UnityEngine;

/// <summary>
/// 地图上的一个厨具区域。点击厨具时给服务员派发任务: 走到区域的服务格子后操作厨具。
/// </summary>
public class AreaBase
{
    public AreaData data;

    public AreaBase(AreaData data)
    {
        this.data = data;
    }

    public Content CookContent { get; set; }

    public int AreaId
    {
        get { return data.id; }
    }

    public void RefreshSortedOrder()
    {
        if (CookContent != null)
        {
            CookContent.SortedOrder = LevelManager.Instance.GetMap().GetOrderByTile(data.p);
        }
    }

    bool CanTouch()
    {
        return CookContent != null && !CookContent.IsLocked && CookContent.HaveMethods();
    }

    public bool OnTouchBegan(Vector3 worldPosition)
    {
        return CanTouch() && CookContent.collider2d != null && CookContent.collider2d.OverlapPoint(worldPosition);
    }

    public bool OnTouchEnded(Vector3 worldPosition)
    {
        Waiter waiter = LevelManager.Instance.GetWaiter();
        if (waiter == null || !CanTouch() || !CookContent.IsTouched(worldPosition))
        {
            return false;
        }

        // Marks the cooker as clicked; CookTask.Start and Clean remove the mark.
        CookContent.SetClickCheck(CookContent);
        if (CookContent.IsDiamondCooker())
        {
            waiter.AddTask(new DiamondTask(waiter, this));
        }
        else
        {
            waiter.AddTask(new CookTask(waiter, this));
        }
        return true;
    }
}
