/// <summary>
/// 多份类型: 自动备好CanOutputCount份, 每次取一份, 取完后重新备好。
/// 平铺(tiled)时每一份摆在一个挂点上, 否则摆一份并显示数量。
/// </summary>
public class MethodsMulti : Methods
{
    /// <summary>
    /// True lays each portion on its own mount; false shows one food with a count.
    /// </summary>
    private bool m_Tiled;

    public MethodsMulti(TableMethods methodsData, Content ct, bool tiled) : base(methodsData, ct)
    {
        m_Tiled = tiled;
        // Registers itself as the content's current method when it is built.
        ct.currentMethod = this;
    }

    public override bool IsAutoStart()
    {
        return true;
    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        // Fails with no stock, no waiter or full hands; otherwise it hands over one portion.
        if (!HaveOutput() || executer == null || !executer.HasAvailableFoodPos())
        {
            return false;
        }
        TakeOutput(executer);
        return true;
    }

    public override void CookingDone()
    {
        // Refills only when the stock is empty: with CanOutputCount 3 and 0 left, the stock
        // becomes 3; with stock left, nothing changes.
        if (HaveOutput())
        {
            return;
        }
        AddOutput(CanOutputCount);
        RefreshFoods();
    }

    public override void TakeOutput(Waiter executer)
    {
        MinusOutput(1);
        base.TakeOutput(executer);
        if (HaveOutput())
        {
            RefreshFoods();
        }
        else
        {
            content.HideFoodsNumber();
            // An empty stock returns the cooker to idle, and since this method auto-starts, it
            // then moves on to a new batch.
            RestState();
        }
    }

    void RefreshFoods()
    {
        if (m_Tiled)
        {
            content.RefreshAllCookedFoodPrefab();
        }
        else
        {
            content.AddCookedFoodPrefab();
            content.ShowFoodsNumber(OutputCount, 99);
        }
    }
}
