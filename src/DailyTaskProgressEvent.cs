/// <summary>
/// Data sets isTaskRead and returns this same instance, for chaining.
/// </summary>
public class DailyTaskProgressEvent : Subject<DailyTaskProgressEvent>
{
    public bool isTaskRead;

    public DailyTaskProgressEvent Data(bool isTaskRead)
    {
        this.isTaskRead = isTaskRead;
        return this;
    }
}
