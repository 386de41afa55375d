/// <summary>
/// Base waiter state; its three hooks do nothing until a subclass overrides them.
/// </summary>
public class WaiterState
{
    public virtual void OnEnter(Waiter waiter)
    {
    }

    public virtual void OnExit(Waiter waiter)
    {
    }

    public virtual void Update(Waiter waiter, float dt)
    {
    }
}
