/*
 * One purchase of a shop product, carried through its steps (PurchaseState). The pay channel's
 * session and payment ids are set once the player has paid. A step sets NextState and calls
 * CheckSwitchState, which enters the next step.
 */
public class PurchaseSession
{
    /// <summary>
    /// Looks up the shop row whose product_id matches; the states pass shopData to step logging,
    /// while Claim and Claimed repeat the lookup and test it for null.
    /// </summary>
    public PurchaseSession(string productId, string desc)
    {
        ProductId = productId;
        Description = desc;
        shopData = TableManager.GetShop(delegate (TableShop data) { return data.product_id == productId; });
    }

    /// <summary>
    /// Shop row of this product, passed to every purchase step record.
    /// </summary>
    public TableShop shopData;

    public string ProductId { get; private set; }
    public string Description { get; private set; }
    /// <summary>
    /// PaymentId, PurchaseReceipt, PurchaseSignature and IapSession are filled by StoreManager when
    /// the pay channel reports a purchase, before the current state gets its event.
    /// </summary>
    public string PaymentId { get; set; }
    public string PurchaseReceipt { get; set; }
    public string PurchaseSignature { get; set; }
    public Drarevex.IAPSession IapSession { get; set; }
    /// <summary>
    /// CurrentState is the step already entered; NextState holds a step queued by the current one
    /// until CheckSwitchState enters it.
    /// </summary>
    public PurchaseState CurrentState { get; set; }
    public PurchaseState NextState { get; set; }

    public void SessionStart()
    {
        // Every session begins in PurchaseStateBuy, entered at once.
        NextState = new PurchaseStateBuy();
        CheckSwitchState();
    }

    /// <summary>
    /// Does nothing when no step is queued, so a second call after a switch has no effect.
    /// </summary>
    public void CheckSwitchState()
    {
        if (NextState != null)
        {
            CurrentState = NextState;
            // NextState is cleared before OnEnter so that a state which queues another step and
            // calls CheckSwitchState from inside OnEnter moves on instead of re-entering itself;
            // chains such as Claimed to Fin run as nested calls.
            NextState = null;
            CurrentState.OnEnter(this);
        }
    }
}

/// <summary>
/// Step after a verified purchase: tells the player what they bought and waits for them to confirm
/// before the reward is granted.
/// </summary>
public class PurchaseStateClaim : PurchaseState
{
    public PurchaseStateClaim() { }

    public override void OnEnter(PurchaseSession session)
    {
        UnityEngine.Debug.LogFormat("======PurchaseStateClaim enter,productId:{0},purchaseId:{1} ", session.ProductId, session.PaymentId);
        Singleton<UIManager>.Instance.HideIndicator();

        TableShop shopData = TableManager.GetShop(delegate (TableShop data) { return data.product_id == session.ProductId; });
        if (shopData != null)
        {
            // The message box is built inside the atlas callback, so it appears only once the
            // common atlas has loaded; the icon stays null if prop 5 has no row.
            ResourceManager.LoadCommonAtlas(delegate (UnityEngine.U2D.SpriteAtlas atlas)
            {
                TableProps tableProp = TableManager.GetPropsByID(5);
                UnityEngine.Sprite sprite = null;
                if (tableProp != null)
                {
                    sprite = atlas.GetSprite(tableProp.icon);
                }

                // The localized success text takes the shop amount as its first format argument.
                string message = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_purchase_success, null), shopData.amount);
                Singleton<UIManager>.Instance.ShowTextureMsgBox(sprite, shopData.amount, message, Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.common_ok, null), delegate (object arg1)
                {
                    // Only the box's confirm moves the session on, so diamonds are granted by
                    // Claimed after the player presses OK.
                    session.NextState = new PurchaseStateClaimed();
                    session.CheckSwitchState();

                });

                Singleton<LogMan>.Instance.PurchaseStepRecord(session.shopData, session.PurchaseReceipt, "claim", session, null);
            });
        }
        else
        {
            // With no matching shop row nothing is granted; the reason is logged and the session
            // ends at Fin.
            string reason = string.Format("invalid productId : {0}", session.ProductId);
            Singleton<LogMan>.Instance.PurchaseStepRecord(session.shopData, session.PurchaseReceipt, "claim", session, reason);

            session.NextState = new PurchaseStateFin();
            session.CheckSwitchState();
        }
    }
}

/// <summary>
/// Step that grants the reward and finishes the purchase with the pay channel.
/// </summary>
public class PurchaseStateClaimed : PurchaseState
{
    public PurchaseStateClaimed() { }

    public override void OnEnter(PurchaseSession session)
    {
        UnityEngine.Debug.LogFormat("======PurchaseStateClaimed enter,productId:{0},purchaseId:{1} ", session.ProductId, session.PaymentId);
        TableShop shopData = TableManager.GetShop(delegate (TableShop data) { return data.product_id == session.ProductId; });
        Singleton<LogMan>.Instance.PurchaseStepRecord(session.shopData, session.PurchaseReceipt, "consumed", session, null);
        if (shopData != null)
        {
            // Grants shopData.amount diamonds, adds the row's price to the stored payment total,
            // counts one more purchase and asks storage to upload at once.
            Singleton<DiamondManager>.Instance.AddDiamond(shopData.amount, "iap");
            StorageCurrency storageCurrency = SingletonPersistent<StorageManager>.Instance.GetStorage().currency;
            storageCurrency.TotalPaymentUS = storageCurrency.TotalPaymentUS + shopData.price;
            storageCurrency.PurchaseCount++;
            SingletonPersistent<StorageManager>.Instance.SetUploadImmediately();

            // The channel's price is logged when an IapSession is attached, otherwise 0.
            int amountUS = 0;
            if (session.IapSession != null)
            {
                amountUS = session.IapSession.productInfo.price;
            }
            Singleton<LogMan>.Instance.PurchaseRecord(shopData, amountUS);

            Singleton<LogMan>.Instance.PurchaseStepRecord(session.shopData, session.PurchaseReceipt, "consume_result", session, session.shopData.amount.ToString());
        }

        // The channel purchase is consumed after the grant and the indicator is hidden; the
        // session then ends at Fin.
        Singleton<RentaRia>.Instance.iap.Consume(session.IapSession);
        Singleton<UIManager>.Instance.HideIndicator();

        session.NextState = new PurchaseStateFin();
        session.CheckSwitchState();
    }
}

/// <summary>
/// Step for purchases the server rejected with no reward due: the channel purchase is consumed
/// without granting anything, then the session ends at Fin.
/// </summary>
public class PurchaseStateConsumeError : PurchaseState
{
    public PurchaseStateConsumeError() { }

    public override void OnEnter(PurchaseSession session)
    {
        UnityEngine.Debug.LogFormat("======PurchaseStateConsumeError enter,productId:{0},purchaseId:{1} ", session.ProductId, session.PurchaseReceipt);

        if (session.IapSession != null)
        {
            Singleton<RentaRia>.Instance.iap.Consume(session.IapSession);
        }
        else
        {
            UnityEngine.Debug.LogError("PurchaseStateConsumeError session.IapSession is null");
        }

        session.NextState = new PurchaseStateFin();
        session.CheckSwitchState();
    }
}

/// <summary>
/// Final step; it queues nothing, so the state chain stops here.
/// </summary>
public class PurchaseStateFin : PurchaseState
{
    public PurchaseStateFin() { }

    public override void OnEnter(PurchaseSession session)
    {
        UnityEngine.Debug.LogFormat("======PurchaseStateFin enter,productId:{0},purchaseId:{1} ", session.ProductId, session.PurchaseReceipt);
    }
}

/// <summary>
/// Step that asks the server to restore a purchase, sending the session's receipt in the request
/// form.
/// </summary>
public class PurchaseStateRestore : PurchaseState
{
    public PurchaseStateRestore() { }

    public override void OnEnter(PurchaseSession session)
    {
        UnityEngine.Debug.LogFormat("======PurchaseStateRestore enter,productId:{0},purchaseId:{1} ", session.ProductId, session.PurchaseReceipt);

        // The indicator stays up until OnSuccess or PurchaseAbort hides it.
        Singleton<UIManager>.Instance.ShowIndicator();

        C2SRestore c2s = new C2SRestore();
        UnityEngine.WWWForm form = new UnityEngine.WWWForm();
        form.AddField("paymentId", session.PurchaseReceipt);

        Singleton<NetworkManager>.Instance.Send(c2s,
                delegate (S2CBaseProtocol obj, string response)
                {
                    UnityEngine.Debug.Log("C2SRestore OnFinished.");
                    OnSuccess(session, obj as S2CRestore);
                },

                delegate (long arg1, string arg2)
                {
                    UnityEngine.Debug.LogFormat("C2SRestore OnError.code:{0},error:{1}", arg1, arg2);
                    OnError(session, arg1, arg2);
                },

                null,
                form);
    }

    private void OnSuccess(PurchaseSession session, S2CRestore protocol)
    {
        string paymentId = session.PurchaseReceipt;
        bool fulfillingSuccess = true;

        // Either result ends at Fin; a non-success errno takes the PurchaseAbort path, which also
        // hides the indicator.
        if (protocol.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
        {
            UnityEngine.Debug.Log("PurchaseStateRestore: OnSuccess");
            UnityEngine.Debug.Log("PurchaseStateRestore: PurchaseStateRestore purchaseId = " + session.PurchaseReceipt);
            Singleton<UIManager>.Instance.HideIndicator();
            fulfillingSuccess = true;
        }
        else
        {
            fulfillingSuccess = false;
        }

        if (fulfillingSuccess)
        {
            session.NextState = new PurchaseStateFin();
            session.CheckSwitchState();
        }
        else
        {
            PurchaseAbort(session);
        }
    }

    private void OnError(PurchaseSession session, long response, string error)
    {

    }

    private void PurchaseAbort(PurchaseSession session)
    {
        Singleton<UIManager>.Instance.HideIndicator();
        session.NextState = new PurchaseStateFin();
        session.CheckSwitchState();
    }
}

/// <summary>
/// Step that asks the server to verify and fulfil the payment before any reward is given; its
/// result picks Claim, ConsumeError or Fin.
/// </summary>
public class PurchaseStateVAF : PurchaseState
{
    public PurchaseStateVAF() { }

    public override void OnEnter(PurchaseSession session)
    {
        UnityEngine.Debug.LogFormat("======PurchaseStateVAF enter,productId:{0},purchaseId:{1} ",
            session.ProductId, session.PaymentId);

        Singleton<LogMan>.Instance.PurchaseStepRecord(session.shopData, session.PurchaseReceipt, "request_server_verify_fulfill", session, null);
        // The request carries the pay channel's transaction id, receipt and signature copied into
        // the session, plus the platform code and the last entered level.
        C2SVerifyFulfilled c2sVerify = new C2SVerifyFulfilled();
        c2sVerify.shopType = 0;
        c2sVerify.platform = DeviceHelper.GetPlatformCode(DeviceHelper.GetPlatformString());
        c2sVerify.transactionId = session.PaymentId;
        c2sVerify.productId = session.ProductId;
        c2sVerify.receipt = session.PurchaseReceipt;
        c2sVerify.signature = session.PurchaseSignature;
        c2sVerify.levelid = Singleton<BackgroundDataManager>.Instance.LastEnterLevelId;

        Singleton<NetworkManager>.Instance.Send(c2sVerify,
                //delegate success
                delegate (S2CBaseProtocol obj, string response)
                {
                    UnityEngine.Debug.Log("C2SVerifyFulfilled OnFinished.");
                    OnSuccess(session, obj as S2CVerifyFulfilled);

                },
                //delegate error
                delegate (long arg1, string arg2)
                {
                    UnityEngine.Debug.LogFormat("C2SVerifyFulfilled OnError.code:{0},error:{1}", arg1, arg2);
                    OnError(session, arg1, arg2);
                }
            );

        // This log line runs after the Send call returns.
        UnityEngine.Debug.LogFormat("C2SVerifyFulfilled send data:{0}", UnityEngine.JsonUtility.ToJson(c2sVerify));
    }
    private void OnSuccess(PurchaseSession session, S2CVerifyFulfilled protocol)
    {
        string paymentId = session.PaymentId;
        bool purchaseSuccess = true;
        bool needConsume = false;
        string debugInfo = string.Empty;
        if (protocol.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
        {
            UnityEngine.Debug.Log("======PurchaseStateVAF: OnSuccess");
            UnityEngine.Debug.Log("======PurchaseStateVAF: PurchaseStateVAF purchaseId = " + session.PaymentId);
            if (protocol.data != null)
            {
                int serverCount = protocol.data.iapCount;
                bool duplicate = protocol.data.duplicate;
                // A duplicate is rejected only if the local purchase count has reached the
                // server's count: with iapCount 3, a local count of 3 consumes the payment without
                // a claim, while a local count of 2 still goes on to Claim.
                if (duplicate)
                {
                    int localCount = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.purchase;
                    if (localCount >= serverCount)
                    {
                        needConsume = true;
                        debugInfo = string.Format("PurchaseStateVAF: purchase duplicated. severCount:{0},localCount:{1}", serverCount, localCount);
                        purchaseSuccess = false;
                    }
                }
            }
            else
            {
                // A success code without data fails without consuming the channel purchase.
                debugInfo = "PurchaseStateVAF: invalid response data.";
                purchaseSuccess = false;
            }
        }
        else
        {
            purchaseSuccess = false;
            // Only these four error codes consume the channel purchase; any other errno ends at
            // Fin with the purchase left unconsumed.
            needConsume = protocol.errno == Singleton<HttpErrorCode>.Instance.V.PARAMS_ERROR ||
                protocol.errno == Singleton<HttpErrorCode>.Instance.V.PAYMENT_NOT_EXIST ||
                protocol.errno == Singleton<HttpErrorCode>.Instance.V.PAYMENT_FULFILLED ||
                protocol.errno == Singleton<HttpErrorCode>.Instance.V.PAYMENT_VERIFY_ERROR;
            debugInfo = protocol.errmsg;
        }

        if (purchaseSuccess)
        {
            UnityEngine.Debug.Log("======PurchaseStateVAF: purchaseSuccess = true");
            Singleton<LogMan>.Instance.PurchaseStepRecord(session.shopData, session.PurchaseReceipt, "receive_server_verify_fulfill", session, null);

            // Verified: the player is shown the reward next.
            session.NextState = new PurchaseStateClaim();
            session.CheckSwitchState();

        }
        else
        {
            UnityEngine.Debug.Log("======PurchaseStateVAF: purchaseSuccess = false");

            UnityEngine.Debug.LogFormat("PurchaseStateVAF faile,error code:{0},error msg:{1}", protocol.errno, debugInfo);
            Singleton<LogMan>.Instance.PurchaseStepRecord(session.shopData, session.PurchaseReceipt, "receive_server_verify_fulfill", session, debugInfo);

            PurchaseAbort(session, needConsume);
        }
    }

    /// <summary>
    /// Network errors never consume the channel purchase.
    /// </summary>
    private void OnError(PurchaseSession session, long response, string error)
    {
        PurchaseAbort(session, false);
    }

    private void PurchaseAbort(PurchaseSession session, bool needConsume)
    {
        Singleton<UIManager>.Instance.HideIndicator();
        // Every failure shows the same fixed English message before the next step is chosen.
        Singleton<UIManager>.Instance.ShowMsgBox("Purchase Failed! Please try again.", "ok");

        if (needConsume)
        {
            session.NextState = new PurchaseStateConsumeError();
        }
        else
        {
            session.NextState = new PurchaseStateFin();
        }
        session.CheckSwitchState();
    }
}
