/// 点击钻石食物厨具的任务(购买界面刷新后会被清除, 见Waiter.ClearDiamondTask)
public class DiamondTask : CookTask
{
    /// <summary>
    /// Adds nothing to CookTask; executor and area go unchanged to the base constructor.
    /// </summary>
    public DiamondTask(Waiter executor, AreaBase area) : base(executor, area)
    {
    }
}
