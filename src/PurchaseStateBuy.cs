/*
 * The first step of a purchase: the player is paying in the store. A paid purchase goes on to the
 * server's verification behind the busy indicator, which the later steps hide; a cancelled,
 * pending or failed one ends the session.
 */
public class PurchaseStateBuy : PurchaseState
{
    public PurchaseStateBuy() { }

    public override void OnEnter(PurchaseSession session)
    {
        UnityEngine.Debug.LogFormat("======PurchaseStateBuy enter,productId:{0},desc:{1} ", session.ProductId, session.Description);
    }

    public override void OnEvent(PurchaseSession session, string reason = null)
    {
        UnityEngine.Debug.LogFormat("======PurchaseStateBuy event,productId:{0},purchaseId:{1},reason:{2} ", session.ProductId, session.PaymentId, reason);
        if (reason == null)
        {
            Singleton<UIManager>.Instance.ShowIndicator();
            session.NextState = new PurchaseStateVAF();
        }
        else
        {
            session.NextState = new PurchaseStateFin();
        }
        session.CheckSwitchState();
    }
}
