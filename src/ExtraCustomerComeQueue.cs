/*
 * Schedules extra customers in two parallel lists, one of items and one of arrival times. The
 * first push uses its own time, and each later push uses the previous time plus its interval, so
 * time 10 with interval 3 gives 10, 13, 16. TryPeek returns the head once that time is reached
 * without removing it, and Dequeue removes the head from both lists.
 */
using System.Collections.Generic;

public class ExtraCustomerComeQueue : CustomerQueueCome
{
    //出客次数
    public int _comeCount = 0;

    private List<QueueItem> m_customerQueue;

    private List<float> m_comeTime;

    public ExtraCustomerComeQueue()
    {
        m_customerQueue = new List<QueueItem>();
        m_comeTime = new List<float>();
    }

    public override bool IsEmpty()
    {
        return m_customerQueue.Count == 0 || m_comeTime.Count == 0;
    }

    public void Push(QueueItem item, float time, float interval)
    {
        m_customerQueue.Add(item);
        if (m_comeTime.Count == 0)
        {
            m_comeTime.Add(time);
        }
        else
        {
            // The time argument is ignored here; a new base time is taken only when the time list
            // is empty.
            m_comeTime.Add(m_comeTime[m_comeTime.Count - 1] + interval);
        }
    }

    public override QueueItem TryPeek(float elapsedTime)
    {
        if (m_comeTime.Count > 0)
        {
            float time = m_comeTime[0];
            if (time <= elapsedTime)
            {
                QueueItem item = m_customerQueue[0];
                return item;
            }
        }
        return null;
    }

    public override void Dequeue()
    {
        m_comeTime.Dequeue();
        m_customerQueue.Dequeue();
    }
}
