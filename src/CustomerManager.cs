/*
 * Runs a level's customer flow. Each frame, Update advances the level clock,
 * DispatchTakeoutMoveNumber offers an empty dine area, and TryPopCustomer turns the next due
 * timeline entry into an AICustomerTakeout bound to that area. Live AIs are kept in ais and ticked
 * every frame: their onLeaveBegan callback calls OnCustomerBeginLeave, and onLeaveEnded removes
 * them. The two subclasses decide when the door closes, one after a set number of leaves and the
 * other after a time limit, and each can open an extra phase. IniData, which calls Start, must run
 * before Update, because creating customers reads _customerComeQueue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a dine area with a flag that marks whether a customer has claimed it; Reset clears the
/// flag and the area.
/// </summary>
public class Movenumber
{
    public DineArea dineArea;
    public bool bUsing;

    public Movenumber(DineArea dineArea)
    {
        this.dineArea = dineArea;
        bUsing = false;
    }

    public void Reset()
    {
        bUsing = false;
        if (dineArea != null)
            dineArea.Clear();
    }
}

public class CustomerManagerBase
{
    private float m_startTime;
    /// <summary>
    /// Level clock in seconds. It advances only while the timeline isn't paused, and every queue
    /// due time and time limit is compared against it.
    /// </summary>
    protected float m_elapsedTime;
    private float m_pausedTime;
    private bool m_bTimelinePaused;
    private bool m_bCustomerPaused;
    /// <summary>
    /// The one dine area offered to the next arriving customer; once its bUsing is set,
    /// SetMoveNumber leaves it in place.
    /// </summary>
    private Movenumber m_takeoutMoveNumber;

    /// <summary>
    /// Cached total read from the come queue; 0 means it hasn't been read yet.
    /// </summary>
    private int m_totalCustomerCount;

    /// <summary>
    /// Customers created through CustomerCome; it also serves as the zero-based arrival index
    /// compared with m_VipIndex.
    /// </summary>
    protected int m_comeCount;

    protected int m_leaveCount;

    /// <summary>
    /// Customers that have arrived but haven't begun leaving.
    /// </summary>
    protected int m_waitCustomerGroupCount;

    protected int m_beforeLeaveCustomerGroupCount;

    protected bool bExtra;
    protected FixCustomerComeQueue _customerComeQueue;
    protected ExtraCustomerComeQueue _extraCustomerComeQueue;

    protected TableMap mapConfig;

    public TableTimeline TimeLine;

    protected List<AICustomer> ais = new List<AICustomer>();
    /// <summary>
    /// -1 means no VIP this level; otherwise it is the zero-based arrival index of the customer
    /// created with shake on.
    /// </summary>
    protected int m_VipIndex = -1;

    public CustomerManagerBase()
    {
    }

    protected virtual void InitCustomerComeQueue()
    {
    }

    public void IniData(TableTimeline timeLine)
    {
        TimeLine = timeLine;
        TableLevel level = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetLevelByID(timeLine.id);
        mapConfig = TableManager.GetMapByID(level.mapId);
        Start();
        m_VipIndex = -1;
        if (Singleton<VipCustomerManager>.Instance.IsActive(level.mapId, level.id))
        {
            // Integer Random.Range leaves out the upper bound, so with 8 timeline items the VIP
            // index is 0 to 7.
            m_VipIndex = UnityEngine.Random.Range(0, timeLine.leveltimelineitems.Count);
            Debug.LogFormat("QA-DEBUG: VIP index[start from 0] = {0}", m_VipIndex);
        }
    }

    public void Start()
    {
        // The subclass must set _customerComeQueue here, because the next line calls Init on it.
        InitCustomerComeQueue();
        _customerComeQueue.Init();

        bExtra = false;
        m_comeCount = 0;

        m_elapsedTime = 0;
        m_pausedTime = 0;
    }

    public void Stop()
    {
    }

    /// <summary>
    /// Sends every live customer off and resets the counters. Both queues become null, so IniData
    /// or Start must run again before Update.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < ais.Count; i ++)
        {
            if (ais[i].customer.dineArea != null)
                ais[i].customer.dineArea.Clear();
            ais[i].customer.HideOrderFrame(false);
            ais[i].customer.OnLeaveEnded();
        }
        ais.Clear();

        bExtra = false;
        m_comeCount = 0;

        m_elapsedTime = 0;
        m_pausedTime = 0;

        m_totalCustomerCount = 0;
        m_leaveCount = 0;
        m_waitCustomerGroupCount = 0;
        m_beforeLeaveCustomerGroupCount = 0;

        _customerComeQueue = null;
        _extraCustomerComeQueue = null;
    }

    public void Update(float dt)
    {
        // A zero or negative step does nothing at all, not even AI ticks.
        if (dt <= 0)
            return;
        // While paused, time goes to m_pausedTime and the level clock stops. No new queue entry
        // becomes due, but existing AIs keep updating.
        if (m_bTimelinePaused)
            m_pausedTime += dt;
        else
            m_elapsedTime += dt;
        UpdateDelta(dt);
    }

    public void UpdateDelta(float dt)
    {
        // Pausing customers stops only area dispatch and new arrivals; AIs are still ticked below.
        if (!m_bCustomerPaused)
        {
            DispatchTakeoutMoveNumber();
            CheckCreateCustomer();
        }
        UpdateAi(dt);
    }

    public void UpdateAi(float dt)
    {
        if (ais != null && ais.Count > 0)
        {
            // Iterates over a copy, so a customer whose onLeaveEnded removes it from ais during
            // Update doesn't shift indices and skip the next one.
            var aiList = new List<AICustomer>(ais);
            for (int i = 0; i < aiList.Count; i++)
                aiList[i].Update(dt);
        }
    }

    public void PauseTimeline()
    {
        m_bTimelinePaused = true;
        m_pausedTime = 0;
    }

    public void ResumeTimeline(float elapsedTime = 0)
    {
        m_bTimelinePaused = false;
        m_pausedTime = 0;
        m_startTime -= elapsedTime;
    }

    /// <summary>
    /// Animation pause is optional; without it, only arrivals stop.
    /// </summary>
    public void PauseCustomer(bool isAnimationPaused = false)
    {
        m_bCustomerPaused = true;
        if (isAnimationPaused)
            for (int i = 0; i < ais.Count; i++)
            {
                if(ais[i].customer != null)
                {
                    ais[i].customer.Pause();
                }
            }
    }

    public void ResumeCustomer(bool isAnimationResumed = false)
    {
        m_bCustomerPaused = false;
        if (isAnimationResumed)
            for (int i = 0; i < ais.Count; i++)
            {
                if (ais[i].customer != null)
                {
                    ais[i].customer.Resume();
                }
            }
    }

    public bool ForceAllCuntomerLeave(bool isAngry = true)
    {
        var ret = false;
        // Asks every customer with no early exit; the result is true if at least one accepted.
        for (int i = 0; i < ais.Count; ++i)
            if (ais[i].ForceLeave(isAngry))
                ret = true;
        return ret;
    }

    public bool IsAllCuntomerLeaved()
    {
        var ret = true;
        // Only EnterRoom, or AtBar without IsLeaved, counts as still present. Any other state
        // counts as gone, and an empty list gives true.
        for (int i = 0; i < ais.Count; ++i)
        {
            if (ais[i].state == CustomerState.EnterRoom)
            {
                ret = false;
                break;
            }
            else if (ais[i].state == CustomerState.AtBar && !ais[i].customer.IsLeaved())
            {
                ret = false;
                break;
            }
        }
        return ret;
    }

    private void CheckCreateCustomer()
    {
        var map = LevelManager.Instance.GetMap();
        map.RandomDineAreaIterator();
        TryCreateCustomer();
    }

    protected virtual void TryCreateCustomer()
    {
        if (!IsCloseDoor())
            TryPopCustomer(_customerComeQueue);
    }

    public int GetTotalCustomerCount()
    {
        // Reads ComeCount on the first call and keeps it; Clear sets it back to 0.
        if (m_totalCustomerCount == 0)
            m_totalCustomerCount = _customerComeQueue.ComeCount;

        return m_totalCustomerCount;
    }

    public virtual void OnCustomerBeginLeave()
    {
    }

    public void SetMoveNumber(Movenumber mv)
    {
        // Nothing is offered once the door is closed, and an area a customer has claimed is never
        // swapped out.
        if (IsCloseDoor())
            return;

        if (m_takeoutMoveNumber != null && m_takeoutMoveNumber.bUsing)
            return;

        m_takeoutMoveNumber = mv;

    }

    private float GetNextCustomerTime()
    {
        var nextCustomerTime = _customerComeQueue.GetNextCustomerTime();
        return nextCustomerTime;
    }

    public int GetNextCustomerPreferedMoveNumber()
    {
        QueueItem item = _customerComeQueue.Peek();
        if (item != null)
        {
            if (TryDeduceNewFoodGuide(item.Item, true))
                return 0;
        }
        return -1;
    }

    public bool TryPopCustomer(CustomerQueueCome customerComeQueue)
    {

        // TryPeek returns the head only when its due time is at or before the clock: a head due at
        // 12 with the clock at 11.9 gives null.
        QueueItem item = customerComeQueue.TryPeek(m_elapsedTime);
        if (item != null)
        {
            // create dining customer
            if (m_takeoutMoveNumber != null && !m_takeoutMoveNumber.bUsing)
            {
                customerComeQueue.Dequeue();

                var foodGuide = TryDeduceNewFoodGuide(item.Item, false);
                CreateDineCustomer(item.Item, m_takeoutMoveNumber, null, foodGuide);
                // Setting bUsing stops DispatchTakeoutMoveNumber from replacing this area.
                m_takeoutMoveNumber.bUsing = true;
            }
            return true;
        }
        return false;
    }

    public bool TryDeduceNewFoodGuide(LevelTimelineItem ct, bool justpeek)
    {
        return false;
    }

    public int GetRemainCustomer()
    {
        if (_customerComeQueue != null)
            return _customerComeQueue.CustomerQueue.Count;
        return 0;
    }

    public void DispatchTakeoutMoveNumber()
    {
        // Passing null first clears an unclaimed slot, so if no empty area is found, no old area
        // stays offered. A claimed slot survives because SetMoveNumber returns early.
        SetMoveNumber(null);
        var map = LevelManager.Instance.GetMap();
        var target = map.GetEmptyDinaArea(GetNextCustomerPreferedMoveNumber());
        if (target != null)
            SetMoveNumber(new Movenumber(target));
    }

    private void CreateDineCustomer(LevelTimelineItem itemCfg, Movenumber mv, Food forceFood, bool foodGuide)
    {
        Debug.Log("CreateDineCustomer " + itemCfg.customerType);
        // Checked before CustomerCome increments m_comeCount, so VIP index 0 matches the first
        // customer.
        bool isShake = m_comeCount == m_VipIndex;
        InOutData inOutData = LevelManager.Instance.GetMap().GetInOutData();
        var customer = new Customer(itemCfg, isShake) { inOutData = inOutData };
        AICustomer customerAI = new AICustomerTakeout()
        {
            customer = customer,
            number = mv,
            onLeaveBegan = () =>
            {
                OnCustomerBeginLeave();
            }
        };
        // Assigned after construction because the lambda needs the customerAI variable itself.
        customerAI.onLeaveEnded = () =>
        {
            RemoveCustomer(customerAI);
        };
        customerAI.number.dineArea.Order();
        CustomerCome(customerAI);
    }

    public Movenumber DispatchGuideMoveNumber(int posIndex)
    {
        var map = LevelManager.Instance.GetMap();
        var target = map.GetEmptyDinaArea(posIndex);
        var number = new Movenumber(target);
        return number;
    }

    /// <summary>
    /// Guide customers bypass CustomerCome. They don't raise m_comeCount or the group counters, and
    /// because onLeaveBegan is null they never reach OnCustomerBeginLeave.
    /// </summary>
    public AICustomer CreateGuideCustomer(int customerType, int posIndex, int foodId)
    {
        var itemCfg = new LevelTimelineItem()
        {
            time = 0,
            customerType = customerType,
            foods = new int[] { foodId },
        };
        InOutData inOutData = LevelManager.Instance.GetMap().GetInOutData();
        var customer = new Customer(itemCfg, false) { inOutData = inOutData };
        AICustomer customerAI = new AICustomerGuide()
        {
            customer = customer,
            number = DispatchGuideMoveNumber(posIndex),
            onLeaveBegan =  null
        };
        customerAI.onLeaveEnded = () =>
        {
            RemoveCustomer(customerAI);
        };
        customerAI.number.dineArea.Order();
        customerAI.Build();
        customerAI.Start();
        ais.Add(customerAI);
        return customerAI;
    }

    /// <summary>
    /// UpdateDelta calls this before UpdateAi, so a new customer is already ticked in the frame it
    /// arrives.
    /// </summary>
    private void CustomerCome(AICustomer customerAi)
    {
        ++m_comeCount;
        customerAi.Build();
        customerAi.Start();
        ais.Add(customerAi);
        ++m_waitCustomerGroupCount;
        ++m_beforeLeaveCustomerGroupCount;
    }

    public void RemoveCustomer(AICustomer customerAi)
    {
        ais.Remove(customerAi);
    }

    /// <summary>
    /// Returns the live list, so callers see later adds and removals.
    /// </summary>
    public List<AICustomer> GetCustomerList()
    {
        return ais;
    }

    public virtual bool IsCloseDoor()
    {
        return false;
    }

    public virtual void StartExtra()
    {
    }

    /// <summary>
    /// Refills patience only for customers whose patience is still above zero.
    /// </summary>
    public void PatientFullCustomer()
    {
        for (var i = 0; i < ais.Count; i++)
        {
            var customer = ais[i].customer;
            if (customer.patience > 0)
            {
                customer.PatientFull();
            }
        }
    }
}

/// <summary>
/// The door closes after a set number of customers have begun leaving; StartExtra admits more from
/// a separate queue.
/// </summary>
public class CustomerManagerCountLimit : CustomerManagerBase
{
    public int CustomerCount { get; set; }
    public int ExtraCount;

    public CustomerManagerCountLimit()
    {
    }

    protected override void InitCustomerComeQueue()
    {
        _customerComeQueue = new FixCustomerComeQueue(TimeLine);
    }

    public override void StartExtra()
    {
        bExtra = true;
        var addCfg = TableManager.GetPropsByID(14);
        // ExtraCount adds up, so two uses of a prop worth 3 raise the limit by 6.
        ExtraCount += addCfg.extra;

        if (_extraCustomerComeQueue == null)
        {
            _extraCustomerComeQueue = new ExtraCustomerComeQueue();
        }

        float extraInterval = 5f;
        // Extra entries are taken in rotation from the timeline's later items through
        // GetNextFromExQueue, each pushed with the current clock and a 5-second interval.
        for (int i = 0; i < addCfg.extra; i++)
        {
            _extraCustomerComeQueue.Push(_customerComeQueue.GetNextFromExQueue(), m_elapsedTime, extraInterval);
        }

        EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.useAddCustomer, 1, -1, -1).Trigger();
    }

    public override bool IsCloseDoor()
    {
        if (bExtra)
        {
            // With CustomerCount 10 and ExtraCount 3, the door closes when m_leaveCount reaches
            // 13; without the extra phase, at 10.
            if ((CustomerCount + ExtraCount) == m_leaveCount)
                return true;
        }
        else
        {
            if (CustomerCount == m_leaveCount)
                return true;
        }
        return false;
    }

    public int GetRemainCount()
    {
        // For example, 10 + 3 - 11 arrivals leaves 2.
        return CustomerCount + ExtraCount - m_comeCount;
    }

    protected override void TryCreateCustomer()
    {
        if (!IsCloseDoor())
        {
            if (bExtra)
                TryPopCustomer(_extraCustomerComeQueue);
            else
                TryPopCustomer(_customerComeQueue);
        }
    }

    /// <summary>
    /// Runs when any dine customer starts leaving. In the extra phase the leave isn't added to
    /// m_leaveCount, and the phase ends with AllCustomerLeaveEvent once the extra queue is empty
    /// and no one is waiting.
    /// </summary>
    public override void OnCustomerBeginLeave()
    {
        --m_waitCustomerGroupCount;

        if (bExtra)
        {
            if (_extraCustomerComeQueue.IsEmpty() && m_waitCustomerGroupCount == 0)
            {
                bExtra = false;
                EventManager.Instance.Trigger<AllCustomerLeaveEvent>().Trigger();
            }
        }
        else
        {
            // Outside the extra phase, the event fires when leaves equal the timeline total, or
            // earlier when CustomerCount has closed the door and no one is waiting.
            ++m_leaveCount;
            if (m_leaveCount == GetTotalCustomerCount())
            {
                EventManager.Instance.Trigger<AllCustomerLeaveEvent>().Trigger();
            }
            else
            {
                if (IsCloseDoor() && m_waitCustomerGroupCount == 0)
                    EventManager.Instance.Trigger<AllCustomerLeaveEvent>().Trigger();
            }
        }
    }
}

/// <summary>
/// The door closes once the level clock passes LevelTime, plus LevelExtraTime after StartExtra; the
/// come queue repeats, so customers keep arriving until then.
/// </summary>
public class CustomerManagerTimeLimit : CustomerManagerBase
{
    public float LevelTime { get; set; }
    public float LevelExtraTime { get; set; }

    public CustomerManagerTimeLimit()
    {
    }

    protected override void InitCustomerComeQueue()
    {
        _customerComeQueue = new CycleCustomerComeQueue(TimeLine);
    }

    public override void StartExtra()
    {
        bExtra = true;
        var addCfg = TableManager.GetPropsByID(15);
        // Extra time adds up over repeated calls.
        LevelExtraTime += addCfg.extra;

        // Only the first StartExtra creates the extra queue and pushes one entry into it; later
        // calls only extend the time.
        if (_extraCustomerComeQueue == null)
        {
            _extraCustomerComeQueue = new ExtraCustomerComeQueue();
            float extraInterval = 5f;
            _extraCustomerComeQueue.Push(_customerComeQueue.GetNextFromExQueue(), m_elapsedTime, extraInterval);
        }
        EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.useAddLevelTime, 1, -1, -1).Trigger();
    }

    public override bool IsCloseDoor()
    {
        if (bExtra)
        {
            // The test is strictly greater: with LevelTime 60 and 30 extra, arrivals continue
            // through exactly 90 seconds and stop after it.
            if ((m_elapsedTime) > (LevelTime + LevelExtraTime))
                return true;
            return false;
        }

        if (m_elapsedTime > LevelTime)
            return true;
        return false;
    }

    public float GetRemainTime()
    {
        // Goes negative once the clock passes the limit, for example 60 - 61.5 = -1.5.
        return (bExtra ? LevelTime + LevelExtraTime : LevelTime) - m_elapsedTime;
    }
}
