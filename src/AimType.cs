/// 顾客当前走向的目标
public enum AimType
{
    /// <summary>
    /// Zero default, meaning the customer has no walking target.
    /// </summary>
    None,
    Bar,
    Exit,
}
