/// 工序类型, 与methods表的type字段对应
public enum MethodsType
{
    /// <summary>
    /// Values follow declaration order, with Auto as 0.
    /// </summary>
    Auto,
    Manu,
    Manu_Extra,
    FastFood,
    Cook,
    Garbage,
    Diamond,
    Warmer,
    Multi,
    MultiTiled,
    Supper,
    Exchange,
}
