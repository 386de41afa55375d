/// <summary>
/// States a cooking method can be in; Idle, Prepare, Cooking, Done and Burn have state classes
/// here.
/// </summary>
public enum MethodStateType
{
    Invalid,
    None,
    Idle,
    Prepare,
    Cooking,
    Done,
    Burn,
    Lock,
    Empty,
}
