/// <summary>
/// Payload-free event; Data returns the instance for chaining calls.
/// </summary>
public class CheckInterstitalAdsEvent : Subject<CheckInterstitalAdsEvent>
{
    public CheckInterstitalAdsEvent Data()
    {
        return this;
    }
}
