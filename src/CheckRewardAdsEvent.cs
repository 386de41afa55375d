/// <summary>
/// Event carrying nothing; its Data method returns the same object.
/// </summary>
public class CheckRewardAdsEvent : Subject<CheckRewardAdsEvent>
{
    public CheckRewardAdsEvent Data()
    {
        return this;
    }
}
