/// <summary>
/// Event carrying a reward-video placement and bonus id; Data sets both and returns the event for
/// chaining.
/// </summary>
public class PlayRewardAdsEndEvent : Subject<PlayRewardAdsEndEvent>
{
    public GameRewardVideoAdsPlace place;
    public int bonusId;

    public PlayRewardAdsEndEvent Data(GameRewardVideoAdsPlace place, int bonusId)
    {
        this.place = place;
        this.bonusId = bonusId;
        return this;
    }
}
