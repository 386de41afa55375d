/// <summary>
/// Payload-free event; Data returns the same instance so calls can chain.
/// </summary>
public class ReadComplainEvent : Subject<ReadComplainEvent>
{
    public ReadComplainEvent Data()
    {
        return this;
    }
}
