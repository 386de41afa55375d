/// <summary>
/// Kinds of behaviour tree node, from leaf actions to loops.
/// </summary>
public enum BTreeType
{
    Action,
    Composite,
    Condition,
    Parallel,
    Selector,
    Sequence,
    Switch,
    While,
}
