/// <summary>
/// Event with no fields; Data just returns this same instance.
/// </summary>
public class CheckAdsFinishEvent : Subject<CheckAdsFinishEvent>
{
    public CheckAdsFinishEvent Data()
    {
        return this;
    }
}
