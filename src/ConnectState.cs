/// <summary>
/// Base login step whose hooks do nothing; LoginManager.ChangeState calls OnExit on the old state
/// and OnEnter on the new one.
/// </summary>
public class ConnectState
{
    public virtual void OnEnter()
    {
    }

    public virtual void OnExit()
    {
    }

    public virtual void OnSuccess(S2CBaseProtocol baseProtocol)
    {
    }

    public virtual void OnError(long response, string error)
    {
    }
}
