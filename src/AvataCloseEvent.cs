/// <summary>
/// Event with no fields; Data returns the same instance unchanged.
/// </summary>
public class AvataCloseEvent : Subject<AvataCloseEvent>
{
    public AvataCloseEvent Data()
    {
        return this;
    }
}
