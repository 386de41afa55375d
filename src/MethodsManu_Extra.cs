/// <summary>
/// 手动类型(逐份摆放): 与手动类型相同, 但做好的每一份都摆在厨具的挂点上, 取走一份少摆一份。
/// </summary>
public class MethodsManu_Extra : MethodsManu
{
    public MethodsManu_Extra(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {
    }

    public override bool IsMenuExtra()
    {
        return true;
    }

    public override void CookingDone()
    {
        // After the base adds the portions, each portion is placed on its own mount.
        base.CookingDone();
        content.RefreshAllCookedFoodPrefab();
    }

    public override void TakeOutput(Waiter executer)
    {
        base.TakeOutput(executer);
        // When the last portion is taken, the base has already reset the cooker, so nothing is
        // placed.
        if (HaveOutput())
        {
            content.RefreshAllCookedFoodPrefab();
        }
    }
}
