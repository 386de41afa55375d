/// <summary>
/// Event with no payload; Data returns the same event so calls can chain.
/// </summary>
public class OfflineStateChangeEvent : Subject<OfflineStateChangeEvent>
{
    public OfflineStateChangeEvent Data()
    {
        return this;
    }
}
