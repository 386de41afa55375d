/// <summary>
/// An event with no data; Data returns the instance for Trigger.
/// </summary>
public class ScreenResizeEvent : Subject<ScreenResizeEvent>
{
    public ScreenResizeEvent Data()
    {
        return this;
    }
}
