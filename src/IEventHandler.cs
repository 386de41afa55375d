/// <summary>
/// Receiver of messages of type T, delivered through OnNotify.
/// </summary>
public interface IEventHandler<T>
{
    void OnNotify(T message);
}
