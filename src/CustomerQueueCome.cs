/*
 * Builds a level's arrival schedule. Each timeline item's time is a gap added to a running sum,
 * which gives an absolute due time on the level clock. FixCustomerComeQueue plays the schedule
 * once, while CycleCustomerComeQueue rebuilds it after the last item and carries on from that
 * item's time. The base class returns null from both peeks and false from IsEmpty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class QueueItem
{
    public LevelTimelineItem Item;
    public float Time;

    public QueueItem(LevelTimelineItem item, float time)
    {
        Item = item;
        Time = time;
    }
}

public class CustomerQueueCome
{
    public CustomerQueueCome()
    {
    }

    public virtual bool IsEmpty()
    {
        return false;
    }

    public virtual QueueItem TryPeek(float elapsedTime)
    {
        return null;
    }

    public virtual void Dequeue()
    {
    }

    public virtual QueueItem Peek()
    {
        return null;
    }
}

public class FixCustomerComeQueue : CustomerQueueCome
{
    protected TableTimeline TimeLine;
    public Queue<QueueItem> CustomerQueue;
    public int ComeCount;
    /// <summary>
    /// Every timeline item except the first, sharing the same QueueItem objects as CustomerQueue;
    /// extra customers are drawn from it in rotation.
    /// </summary>
    public List<QueueItem> ExCustomerQueue;
    protected int _exQueueIndex = 0;

    public FixCustomerComeQueue(TableTimeline timeLine)
    {
        TimeLine = timeLine;
        CustomerQueue = new Queue<QueueItem>();
        ExCustomerQueue = new List<QueueItem>();
    }

    public void Init()
    {
        ResetQueue(0f);
    }

    protected void ResetQueue(float sumTime)
    {
        CustomerQueue.Clear();
        ExCustomerQueue.Clear();
        var levelTimelineItems = TimeLine.leveltimelineitems;
        for (var i = 0; i < levelTimelineItems.Count; i++)
        {
            // Gaps of 2, 3 and 5 starting from sumTime 0 give due times 2, 5 and 10.
            sumTime += levelTimelineItems[i].time;
            var item = new QueueItem(levelTimelineItems[i], sumTime);
            CustomerQueue.Enqueue(item);
            if (i > 0)
                ExCustomerQueue.Add(item);
        }
        // Set again on every reset, so it holds the count for one pass.
        ComeCount = CustomerQueue.Count;

    }

    public override QueueItem Peek()
    {
        if (CustomerQueue != null && CustomerQueue.Count > 0)
        {
            var item = CustomerQueue.Peek();
            return item;
        }
        return null;
    }

    public override QueueItem TryPeek(float elapsedTime)
    {
        if (CustomerQueue != null && CustomerQueue.Count > 0)
        {
            var item = CustomerQueue.Peek();
            float seconds = item.Time;
            if (seconds <= elapsedTime)
                return item;
        }
        return null;
    }

    public override void Dequeue()
    {
        CustomerQueue.Dequeue();
    }

    public QueueItem GetNextFromExQueue()
    {
        // Wraps to the start after the last entry: with three entries, calls return indexes 0, 1,
        // 2, 0 and so on.
        if (ExCustomerQueue.Count <= _exQueueIndex)
        {
            _exQueueIndex = 0;
        }
        var item = ExCustomerQueue[_exQueueIndex];
        _exQueueIndex++;
        return item;
    }

    public override bool IsEmpty()
    {
        return CustomerQueue.Count == 0;
    }

    public float GetNextCustomerTime()
    {
        // Returns -1 when the queue is empty, otherwise the head's absolute due time.
        return (CustomerQueue.Count > 0) ? CustomerQueue.Peek().Time : -1;
    }
}

public class CycleCustomerComeQueue : FixCustomerComeQueue
{
    public CycleCustomerComeQueue(TableTimeline timeLine) : base(timeLine)
    {
    }

    public override void Dequeue()
    {
        QueueItem item = CustomerQueue.Dequeue();
        if (CustomerQueue.Count == 0)
        {
            // The rebuild carries the clock on: a last item due at 10 with gaps 2, 3 and 5 gives
            // 12, 15 and 20.
            var sumTime = item == null ? 0f : item.Time;
            ResetQueue(sumTime);
        }
    }
}
