/// <summary>
/// Subject event carrying whether a gift is present; Data sets it and returns the event for
/// chaining.
/// </summary>
public class GiftBoxChangeEvent : Subject<GiftBoxChangeEvent>
{
    public bool haveGift;

    public GiftBoxChangeEvent Data(bool haveGift)
    {
        this.haveGift = haveGift;
        return this;
    }
}
