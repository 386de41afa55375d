/*
 * One step of a purchase. PurchaseSession runs OnEnter when it switches to the step; OnEvent
 * receives the pay channel's outcome while the step waits for it, with reason null on success and
 * the failure otherwise.
 */
public abstract class PurchaseState
{
    public virtual void OnEnter(PurchaseSession session)
    {
    }

    public virtual void OnEvent(PurchaseSession session, string reason = null)
    {
    }
}
