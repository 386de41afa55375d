/// <summary>
/// Two outcomes: SUCCESS is 0 and FAILURE is 1, by declaration order.
/// </summary>
public enum TaskResult
{
    SUCCESS,
    FAILURE,
}
