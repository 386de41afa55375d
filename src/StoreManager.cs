/*
 * Runs in-app purchases: BuyProduct starts a pay channel purchase, opens a PurchaseSession for it
 * and returns a coroutine that waits for the channel's result. That result is passed to the
 * matching session's current state as an event, and the session is then dropped from the list.
 * DealUnfinishedSession fetches purchases the channel still holds and feeds each through the same
 * state path as a fresh purchase. The returned IEnumerators do nothing until a caller starts them,
 * as StoreController does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class StoreManager : Singleton<StoreManager>
{
    public IEnumerator BuyProduct(TableShop table)
    {
        // Returns null, meaning there is nothing to run, when offline or while the channel is
        // missing, not initialized or still initializing.
        if (Singleton<LoginManager>.Instance.IsOffline(true))
        {
            return null;
        }

        if (Singleton<RentaRia>.Instance.iap == null || !Singleton<RentaRia>.Instance.iap.initialized
            || Singleton<RentaRia>.Instance.iap.initializing)
        {
            OnStoreNotInitialized();
            return null;
        }
        // The session is created and started in PurchaseStateBuy right after the channel purchase
        // begins, so GetPurchaseSession can find it when the result comes.
        Drarevex.IAPSession session = Singleton<RentaRia>.Instance.iap.Purchase(table.product_id, table.description, "ordinary buy");

        PurchaseSession purchaseSession = new PurchaseSession(table.product_id, table.description);
        Debug.LogFormat("Add PurchaseSession productId:{0}", purchaseSession.ProductId);
        m_PurchaseSessions.Add(purchaseSession);
        purchaseSession.SessionStart();
        // If the channel returned no session, the PurchaseSession stays in the list and no
        // coroutine is returned.
        if (session != null)
        {
            return _CoPurchase(session, table);
        }
        return null;
    }

    private void OnStoreNotInitialized()
    {
        Singleton<UIManager>.Instance.ShowMsgBoxByKey(EnumTextKey.key_purchase_android_fail, EnumTextKey.common_ok);
    }

    /// <summary>
    /// Open sessions, looked up by product id when the channel reports a result.
    /// </summary>
    private List<PurchaseSession> m_PurchaseSessions = new List<PurchaseSession>();

    /// <summary>
    /// Returns the first listed session with the same product id that has a current state; with two
    /// open buys of one product, the earlier one is taken.
    /// </summary>
    private PurchaseSession GetPurchaseSession(Drarevex.IAPSession session)
    {
        Debug.LogFormat("GetPurchaseSession session productId:{0}", session.productInfo.productId);
        PurchaseSession purchaseSession = null;
        foreach (PurchaseSession ps in m_PurchaseSessions)
        {

            if (ps != null && ps.ProductId == session.productInfo.productId && ps.CurrentState != null)
            {
                purchaseSession = ps;
                Debug.LogFormat("GetPurchaseSession productId:{0} success", ps.ProductId);
                break;
            }
            else
            {
                Debug.LogFormat("GetPurchaseSession productId:{0}", ps.ProductId);
            }
        }

        if (purchaseSession == null)
        {
            Debug.LogFormat("StoreManager: purchaseSession Not found. create one productId:{0},paymentId:{1}", session.productInfo.productId,
                session.paymentInfo.paymentId);

            // A fallback session gets PurchaseStateBuy set directly, without OnEnter, and is added
            // to the list so the result can still be handled.
            purchaseSession = new PurchaseSession(session.productInfo.productId, string.Empty);
            purchaseSession.CurrentState = new PurchaseStateBuy();
            m_PurchaseSessions.Add(purchaseSession);
        }

        return purchaseSession;
    }

    private void RemovePurchaseSession(PurchaseSession purchaseSession)
    {
        if (m_PurchaseSessions.Contains(purchaseSession))
        {
            m_PurchaseSessions.Remove(purchaseSession);
        }
    }

    private IEnumerator _CoPurchase(Drarevex.IAPSession session, TableShop table)
    {
        // Yields the channel session and branches on its state once the coroutine resumes.
        yield return session;
        if (session.state == Drarevex.IAPSession.State.UserPurchased)
        {
            UnityEngine.Debug.LogFormat("UserPurchased PaymentId begin:{0},PurchaseToken:{1},PurchaseInfo:{2}", session.paymentInfo.paymentId,
            session.paymentInfo.purchaseSignature, session.paymentInfo.purchaseInfo);

            // Payment data is copied into the session before the event, so the states that follow
            // can send and log it.
            PurchaseSession purchaseSession = GetPurchaseSession(session);
            purchaseSession.IapSession = session;
            purchaseSession.PaymentId = session.paymentInfo.paymentId;
            purchaseSession.PurchaseSignature = session.paymentInfo.purchaseSignature;
            purchaseSession.PurchaseReceipt = session.paymentInfo.purchaseReceipt;
            purchaseSession.CurrentState.OnEvent(purchaseSession, null);
            UnityEngine.Debug.LogFormat("UserPurchased PaymentId:{0},PurchaseToken:{1},PurchaseInfo:{2}", purchaseSession.PaymentId,
                purchaseSession.PurchaseSignature, purchaseSession.PurchaseReceipt);


            RemovePurchaseSession(purchaseSession);
        }
        else if (session.state == Drarevex.IAPSession.State.UserCanceled)
        {
            PurchaseSession purchaseSession = GetPurchaseSession(session);
            // Cancel, delay and error reach the state as a text reason, while a completed purchase
            // passes null.
            purchaseSession.CurrentState.OnEvent(purchaseSession, "UserCanceled");
            RemovePurchaseSession(purchaseSession);
        }
        else if (session.state == Drarevex.IAPSession.State.ChannelPending)
        {
            // A delayed payment gets a notice, and its session is still removed afterwards.
            Singleton<UIManager>.Instance.ShowMsgBox("the paymented is delayed, you will get diamond when you enter game again", "ok", null);

            PurchaseSession purchaseSession = GetPurchaseSession(session);
            purchaseSession.CurrentState.OnEvent(purchaseSession, "ChannelPending");

            RemovePurchaseSession(purchaseSession);
        }
        else if (session.error != null)
        {
            PurchaseSession purchaseSession = GetPurchaseSession(session);
            purchaseSession.CurrentState.OnEvent(purchaseSession, session.error.errmsg);
            RemovePurchaseSession(purchaseSession);
        }
    }

    //在购买过程中出现异常，有未完成的钻石交易
    private IEnumerator _CoAddUnfulfilledGem(Drarevex.IAPSession session, TableShop table)
    {
        if (session.state == Drarevex.IAPSession.State.UserPurchased)
        {
            //channel 返回“购买成功”
            Singleton<UIManager>.Instance.ShowMsgBox("gem purchase success", "ok");

            //消费掉交易，完成钻石的购买
            Singleton<RentaRia>.Instance.iap.Consume(session);
            yield return session;
            if (session.state == Drarevex.IAPSession.State.AppConsumed)
            {
                Singleton<UIManager>.Instance.ShowMsgBox("gem consume success", "ok");
                StorageCurrency storageCurrency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
                switch ((StoreProductType)table.productType)
                {
                    case StoreProductType.Diamond:
                        storageCurrency.diamonds += table.amount;
                        break;
                    case StoreProductType.Coin:
                        storageCurrency.coins += table.amount;
                        break;
                    default:
                        break;
                }
                yield break;
            }
        }
        else if (session.state == Drarevex.IAPSession.State.UserCanceled)
        {
        }
        else if (session.state == Drarevex.IAPSession.State.ChannelPending)
        {
            Singleton<UIManager>.Instance.ShowMsgBox("the paymented is delayed, you will get diamond when you enter game again", "ok", null);
        }
        if (session.error != null)
        {
            Singleton<UIManager>.Instance.ShowMsgBox("error happend:" + session.error.errmsg, "ok");
        }
    }

    public IEnumerator DealUnfinishedSession()
    {
        // Offline: yields once and ends without asking the channel.
        if (Singleton<LoginManager>.Instance.IsOffline(true))
        {
            yield return null;
            yield break;
        }

        // Waits for the channel to collect its unfinished purchases, then pops them one by one
        // until none is left.
        yield return Singleton<RentaRia>.Instance.iap.GetUnfinishedPurchase();
        Drarevex.IAPSession session = Singleton<RentaRia>.Instance.iap.PopUnfinishedSession();
        Debug.LogFormat("----- DealUnfinishedSession -----{0}", session == null ? "no unfinished Session" : "have unfinished Session");
        while (session != null)
        {
            // Each session is handled to the end before the next pop, since yielding an
            // IEnumerator inside a Unity coroutine runs it as a nested coroutine.
            yield return _ConsumeUnfinishedSession(session);
            session = Singleton<RentaRia>.Instance.iap.PopUnfinishedSession();
        }
    }

    private IEnumerator _ConsumeUnfinishedSession(Drarevex.IAPSession session)
    {
        Debug.Log("----- _ConsumeUnfinishedSession -----");

        // Rebuilt sessions take the channel's product description and are not added to
        // m_PurchaseSessions; they get the stored payment data and the same null event as in
        // _CoPurchase.
        PurchaseSession purchaseSession = new PurchaseSession(session.productInfo.productId, session.productInfo.description);
        Debug.LogFormat("ConsumeUnfinishedSession Add PurchaseSession productId:{0}", purchaseSession.ProductId);
        purchaseSession.SessionStart();

        purchaseSession.IapSession = session;
        purchaseSession.PaymentId = session.paymentInfo.paymentId;
        purchaseSession.PurchaseSignature = session.paymentInfo.purchaseSignature;
        purchaseSession.PurchaseReceipt = session.paymentInfo.purchaseReceipt;
        purchaseSession.CurrentState.OnEvent(purchaseSession, null);
        UnityEngine.Debug.LogFormat("ConsumeUnfinishedSession PaymentId:{0},PurchaseToken:{1},PurchaseInfo:{2}", purchaseSession.PaymentId,
                purchaseSession.PurchaseSignature, purchaseSession.PurchaseReceipt);
        yield break;
    }
}
