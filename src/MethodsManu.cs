/// <summary>
/// 手动类型: 点击空闲的厨具开始烹饪(有食材要求时先放入食材), 完成后点击一次取一份;
/// 一直不取会烧焦。
/// </summary>
public class MethodsManu : Methods
{
    public MethodsManu(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {
    }

    public override bool CanStart(Waiter executer, Food food)
    {
        // Only an idle cooker can start.
        if (GetCurrentStateType() != MethodStateType.Idle)
        {
            return false;
        }
        if (executer != null)
        {
            // Whether to start is then decided by CheckInputComplate below.
            CanWaiterAddFood(executer, food);
        }
        return CheckInputComplate();
    }

    public override void CookStart()
    {
        content.StartWork();
    }

    public override void CookingDone()
    {
        // When CheckNextMethods fails, the cooker resets and produces nothing; otherwise it adds
        // CanOutputCount portions.
        if (CheckNextMethods())
        {
            content.StartCookDone();
            AddOutput(CanOutputCount);
            RefreshNumber();
        }
        else
        {
            Reset();
        }
    }

    public override void BurnDone()
    {
        content.StartBurn();
    }

    public override void TakeOutput(Waiter executer)
    {
        // Nothing is taken when the waiter has no free hand.
        if (executer == null || !executer.HasAvailableFoodPos())
        {
            return;
        }
        MinusOutput(1);
        base.TakeOutput(executer);
        RefreshNumber();
        // After the last portion the number is hidden and the cooker returns to idle.
        if (HaveOutput() == false)
        {
            content.HideFoodsNumber();
            RestState();
        }
    }

    protected void RefreshNumber()
    {
        // The count shows only for cookers that make more than one portion; with 3 portions left
        // it shows 3.
        if (CanOutputCount > 1 && HaveOutput())
        {
            content.ShowFoodsNumber(OutputCount, 99);
        }
    }
}
