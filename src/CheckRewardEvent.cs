/// <summary>
/// Empty event type; Data hands back this instance unchanged.
/// </summary>
public class CheckRewardEvent : Subject<CheckRewardEvent>
{
    public CheckRewardEvent Data()
    {
        return this;
    }
}
