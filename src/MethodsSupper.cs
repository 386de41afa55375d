/// <summary>
/// 超级厨具: 只有使用了超级厨具道具(IsSupperState)时, 关卡开始就备好CanOutputCount份食物,
/// 每次取一份。
/// </summary>
public class MethodsSupper : Methods
{
    public MethodsSupper(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {
    }

    public override bool IsDefaultMethod()
    {
        return true;
    }

    public void InitSuper()
    {
        // The stock starts full only while the super item is active, and at 0 otherwise.
        OutputCount = content.IsSupperState ? CanOutputCount : 0;
        RefreshNumber();
    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        // Fails with no stock, no waiter or no free hand; otherwise it hands over one portion.
        if (!HaveOutput() || executer == null || !executer.HasAvailableFoodPos())
        {
            return false;
        }
        TakeOutput(executer);
        return true;
    }

    /// <summary>
    /// Taking never resets the state; in this class only InitSuper refills the stock.
    /// </summary>
    public override void TakeOutput(Waiter executer)
    {
        MinusOutput(1);
        base.TakeOutput(executer);
        RefreshNumber();
    }

    void RefreshNumber()
    {
        if (HaveOutput())
        {
            content.RefreshAllCookedFoodPrefab();
            content.ShowFoodsNumber(OutputCount, 99);
        }
        else
        {
            // With no stock, the content is reset and the number is hidden.
            content.Reset();
            content.HideFoodsNumber();
        }
    }
}
