/// <summary>
/// 餐桌: 空闲 -> 被预订(顾客正走过来) -> 就座 -> 离开(或清理)后重新空闲。
/// 需要结账的顾客离开时, 由账单(CustomerBill)在收款后释放餐桌。
/// </summary>
public class DineArea
{
    enum DineState
    {
        Empty,
        Ordered,
        Sitting,
    }

    public DinnerData data;
    /// <summary>
    /// Starts Empty; only Order checks the state, so Sit, Leave and Clear overwrite whatever state
    /// they find.
    /// </summary>
    DineState m_State = DineState.Empty;

    public DineArea(DinnerData data)
    {
        this.data = data;
    }

    public bool IsEmpty
    {
        get { return m_State == DineState.Empty; }
    }

    /// <summary>
    /// Reserves only an Empty table; on an Ordered or Sitting table it does nothing.
    /// </summary>
    public void Order()
    {
        if (m_State == DineState.Empty)
        {
            m_State = DineState.Ordered;
        }
    }

    public void Sit()
    {
        m_State = DineState.Sitting;
    }

    public void Leave()
    {
        m_State = DineState.Empty;
    }

    /// <summary>
    /// Same effect as Leave: the table is Empty again.
    /// </summary>
    public void Clear()
    {
        m_State = DineState.Empty;
    }
}
