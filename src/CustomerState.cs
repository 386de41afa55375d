/// <summary>
/// Lifecycle stage of a customer; Invalid is the zero default.
/// </summary>
public enum CustomerState
{
    Invalid,
    EnterRoom,
    AtBar,
    Leave,
    OutRoom,
}
