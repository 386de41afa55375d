/*
 * Wraps the SDK's in-app purchase service in objects a coroutine can yield on. IAPCenter first
 * requests the product list, and Purchase accepts calls only once a non-empty list has arrived.
 * Each purchase creates an IAPSession whose id travels as the request context, so the dispatcher's
 * payment and consume callbacks can find that session again. A session goes from UserPurchasing to
 * UserPurchased, UserCanceled, ChannelPending or Error, and the caller then calls Consume to move
 * it through AppConsuming to AppConsumed or Error. Unfinished payments are fetched through
 * GetUnfinishedPurchase, turned into already-purchased sessions and handed out one at a time by
 * PopUnfinishedSession.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Drarevex.PluginStructs;

namespace Drarevex
{
    /// <summary>
    /// Yieldable purchase record: a coroutine that yields it resumes once the state is neither
    /// UserPurchasing nor AppConsuming.
    /// </summary>
    public class IAPSession : CustomYieldInstruction 
    {
        public enum State
        {
            Created,
            UserPurchasing,
            UserPurchased,
            UserCanceled,
            ChannelPending,
            Error,
            AppConsuming,
            AppConsumed
        }

        public IAPSession(ProductInfo info)
        {
            state = State.Created;
            productInfo = info;
            // This GUID is the key in IAPCenter's session table and the context string sent with
            // Pay and Consume.
            sessionId = Guid.NewGuid().ToString();
        }

        public override bool    keepWaiting 
        {
            get { return state == State.UserPurchasing || state == State.AppConsuming; }
        }

        public string           sessionId {get; private set; }
        public State            state {get; set;}
        public ProductInfo      productInfo {get; private set;}
        public PaymentInfo      paymentInfo {get; set;}
        public SDKError         error {get; set; }
    }

    /// <summary>
    /// Yieldable handle for one SDK request; the waiting coroutine resumes once isDone is set.
    /// </summary>
    public class SDKAsyncRequest : CustomYieldInstruction
    {
        public SDKAsyncRequest(string pluginid)
        {
            pluginId = pluginid;
            isDone = false;
        }

        public override bool    keepWaiting 
        {
            get { return ! isDone; }
        }
        public bool             isDone      { get; set; }
        public string           pluginId    { get; private set; }
        public SDKError         error       { get; set; }
    }

    public class IAPCenter : MonoBehaviour
    {
        /// <summary>
        /// InitializeFail allows Intialize to be called again, and Purchase requires Initialized.
        /// </summary>
        public enum State
        {
            BeforeInitalize = 0,
            Initializing    = 1,
            InitializeFail  = 2,
            Initialized     = 3
        }

        public bool     initialized { get { return m_State == State.Initialized;}}
        public bool     initializing { get { return m_State == State.Initializing;}}

        /// <summary>
        /// Runs only from BeforeInitalize or InitializeFail; a call while the request is pending,
        /// or after success, does nothing. OnGetProductListOver matches the context string to
        /// recognise this request's reply.
        /// </summary>
        public void     Intialize(List<ProductInfo> products)
        {
            if (! initializing && ! initialized)
            {
                    //remove precious registered callbacks
                SDK.GetInstance().iapDispatcher.onConsumeOver        -= OnConsumeOver;
                SDK.GetInstance().iapDispatcher.onPaymentOver        -= OnPaymentOver;
                SDK.GetInstance().iapDispatcher.onGetUnfinishedOver  -= OnGetUnfinished;
                SDK.GetInstance().iapDispatcher.onGetProductListOver -= OnGetProductListOver;

                    //register callbakcs
                SDK.GetInstance().iapDispatcher.onConsumeOver        += OnConsumeOver;
                SDK.GetInstance().iapDispatcher.onPaymentOver        += OnPaymentOver;
                SDK.GetInstance().iapDispatcher.onGetUnfinishedOver  += OnGetUnfinished;
                SDK.GetInstance().iapDispatcher.onGetProductListOver += OnGetProductListOver;

                m_State = State.Initializing;
                SDK.GetInstance().iapService.RequestProductList(products, "IAPCenter.Intialize");
            }
        }

        /// <summary>
        /// Forgets all sessions, so later callbacks for them are ignored; the products and the init
        /// state are kept.
        /// </summary>
        public void     Reset()
        {
            SDK.FormatDebug("IAPCenter.Reset");
            m_IAPSessions.Clear();
        }

        /// <summary>
        /// Returns null before initialization or for an unknown product id. Otherwise the returned
        /// session is already in UserPurchasing, and the request is for a single unit.
        /// </summary>
        public IAPSession Purchase(string productId, string desc, string payload)
        {
            SDK.FormatDebug("IAPCenter.Purchase ----> buy item:{0} with desc;{1} with payload:{2}", productId, desc, payload);
            if (! initialized)
            {
                SDK.FormatWarning("IAPCenter.Purchase ----> called before initialize, the purchase will be ignored");
                return null;
            }

            ProductInfo product;
            if (m_AllProducts.TryGetValue(productId, out product))
            {
                IAPSession session = new IAPSession(product);
                m_IAPSessions.Add(session.sessionId, session);

                var param = new PARAMPay();
                param.payload       = payload;
                param.productId     = productId;
                param.count         = 1;

                param.desc          = desc;

                session.state       = IAPSession.State.UserPurchasing;
                SDK.GetInstance().iapService.Pay(param, session.sessionId);

                return session;
            }
            else
            {
                SDK.FormatWarning("IAPCenter.Purchase ----> product not exists");
                return null;
            }
        }

        /// <summary>
        /// Calls made while a request is outstanding share one handle; OnGetUnfinished completes
        /// and clears it, so the next call sends a new request.
        /// </summary>
        public SDKAsyncRequest      GetUnfinishedPurchase()
        {
            if (m_UnfinishedRequest == null)
            {
                m_UnfinishedRequest = new SDKAsyncRequest(string.Empty);
                SDK.GetInstance().iapService.RequestUnfinished("IAPCenter.RequestUnfinished");
                return m_UnfinishedRequest;
            }
            else
            {
                return m_UnfinishedRequest;
            }
        }

        /// <summary>
        /// Sessions come out in reverse order of arrival, and null means none are left; call this
        /// after the GetUnfinishedPurchase handle completes.
        /// </summary>
        public IAPSession       PopUnfinishedSession()
        {
            if (m_Unfinished.Count > 0)
            {
                return m_Unfinished.Pop();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only a UserPurchased session is sent for consumption; any other state logs a warning and
        /// leaves the session unchanged.
        /// </summary>
        public void Consume(IAPSession session)
        {
            SDK.FormatDebug("IAPCenter.Consume ----> consume paymentId:{0} with sessionId:{1}", session.paymentInfo.paymentId , session.sessionId);
            if (session.state == IAPSession.State.UserPurchased)
            {
                session.state = IAPSession.State.AppConsuming;
                SDK.GetInstance().iapService.Consume(session.paymentInfo, session.sessionId);
            }
            else
            {
                SDK.FormatWarning("IAPCenter.Consume ----> state {0} cann't do consume", session.state.ToString());
            }
        }

        /// <summary>
        /// The context is the session id given by Purchase. A null error or an err of 0 counts as
        /// success and stores the payment info that Consume later needs.
        /// </summary>
        private void OnPaymentOver(PaymentInfo info, string pluginId, string context, SDKError error)
        {
            IAPSession session = null;

            if (m_IAPSessions.TryGetValue(context, out session))
            {
                if (error != null && error.err != 0)
                {
                    if (error.err == ERR.Pending)
                    {
                        session.state = IAPSession.State.ChannelPending;
                    }
                    else if (error.err == ERR.Cancel)
                    {
                        session.state = IAPSession.State.UserCanceled;
                    }
                    else
                    {
                        session.error = error;
                        session.state = IAPSession.State.Error;
                    }
                }
                else
                {
                    session.paymentInfo = info;
                    session.state = IAPSession.State.UserPurchased;
                }
            }
            else
            {
                SDK.FormatWarning("IAPCenter.OnPaymentOver ----> payment is not in session list, this payment will be ignored");
            }
        }

        /// <summary>
        /// An error sets Error at once, so a coroutine waiting on the session resumes while the
        /// single reconsume is still outstanding; a later success still moves the session to
        /// AppConsumed.
        /// </summary>
        private void OnConsumeOver(PaymentInfo info, string pluginId, string context, SDKError error)
        {
            IAPSession session = null;
            if (m_IAPSessions.TryGetValue(context, out session))
            {
                if (error != null && error.err != 0)
                {
                    // A session already in Error is the answer to the one reconsume: it stays in Error.
                    bool reconsumed = session.state == IAPSession.State.Error;
                    session.error = error;
                    session.state = IAPSession.State.Error;
                    if (reconsumed)
                    {
                        return;
                    }
                    SDK.FormatWarning("IAPCenter.OnConsumeOver ----> error happened {0}, try reconsume", error);
                    SDK.GetInstance().iapService.Consume(session.paymentInfo, context);
                }
                else
                {
                    session.paymentInfo = info;
                    session.state = IAPSession.State.AppConsumed;
                }
            }
            else
            {
                SDK.FormatWarning("IAPCenter.OnConsumeOver ----> payment is not in session list, this consume will be ignored");
            }
        }

        /// <summary>
        /// Replies with any other context are ignored. A non-empty list fills the product table,
        /// and a later entry with the same productId overwrites an earlier one; an error or an
        /// empty list leaves the center able to retry through Intialize.
        /// </summary>
        private void OnGetProductListOver(IEnumerable<ProductInfo> infos, string pluginId, string context, SDKError error)
        {
            if (context == "IAPCenter.Intialize")
            {
                if (error != null && error.err != 0)
                {
                    m_State = State.InitializeFail;
                    SDK.FormatWarning("IAPCenter.OnGetProductListOver ----> error happened:{0} for plugin:{1}", error.ToString(), pluginId);
                }
                else if (infos != null && infos.GetEnumerator().MoveNext())
                {
                    // The MoveNext check only tests for at least one item; the list is then
                    // enumerated again in full here.
                    foreach (var info in infos)
                    {
                        m_AllProducts[info.productId] = info;
                    }
                    m_State = State.Initialized;
                    SDK.FormatDebug("IAPCenter.OnGetProductListOver ----> IAPCenter initialize success with product info:{0}", infos.ToStringEx("info"));
                }
                else
                {
                    m_State = State.InitializeFail;
                    SDK.FormatWarning("IAPCenter.OnGetProductListOver ----> IAPCenter received a empty productlist for plugin {0}, this productlist will be ignored, and IAPCenter will remain uninited", pluginId);
                }
            }
        }

        //string: productId, ProductInfo: productinfo
        private Dictionary<string, ProductInfo>     m_AllProducts = new Dictionary<string, ProductInfo>();
        //string: context, IAPSession: session
        private Dictionary<string, IAPSession>      m_IAPSessions = new Dictionary<string, IAPSession>();
        /// <summary>
        /// Sessions rebuilt from unfinished payments, waiting to be taken by PopUnfinishedSession.
        /// </summary>
        private Stack<IAPSession>                   m_Unfinished  = new Stack<IAPSession>();
        /// <summary>
        /// Starts at BeforeInitalize, the enum's zero value.
        /// </summary>
        private State                               m_State;
        /// <summary>
        /// Payments for unknown products are skipped. Each payment for a known product becomes a
        /// UserPurchased session, registered under a new id so the consume callback can find it,
        /// and is pushed onto the unfinished stack.
        /// </summary>
        private void OnGetUnfinished(IEnumerable<PaymentInfo> infos, string pluginId, string context, SDKError error)
        {
            //call handler
            if (error != null && error.err != 0)
            {
                SDK.FormatWarning("IAPCenter.OnGetUnfinished ----> error happened:{0} for plugin:{1}", error.ToString(), pluginId);
            }
            else
            {
                SDK.FormatDebug("IAPCenter.OnGetUnfinished ----> success");
                if (infos != null)
                {
                    foreach (var info in infos)
                    {
                        ProductInfo productInfo;
                        if (m_AllProducts.TryGetValue(info.productId, out productInfo))
                        {
                            // A payment counts as already tracked if a session for the same
                            // product has no payment yet (a purchase still in progress) or carries
                            // the same paymentId; such payments are not added again.
                            bool conflict = false;
                            foreach (var finished in m_IAPSessions)
                            {
                                if (finished.Value.productInfo.productId == info.productId && (finished.Value.paymentInfo == null || finished.Value.paymentInfo.paymentId == info.paymentId))
                                {
                                    SDK.FormatDebug("IAPCenter.OnGetUnfinished ----> product {0} is already under control, won't add again", info.productId);
                                    conflict = true;
                                    break;
                                }
                            }
                            if (conflict)
                                continue;

                            var session = new IAPSession(productInfo);
                            session.paymentInfo = info;
                            session.state       = IAPSession.State.UserPurchased;
                            m_IAPSessions.Add(session.sessionId, session);

                            m_Unfinished.Push(session);
                        }
                        else
                        {
                            SDK.FormatWarning("IAPCenter.OnGetUnfinished ----> product {0} is not exists in all product arrays", info.productId);
                        }
                    }
                }
            }

            //dispatch event, even though error happened
            if (m_UnfinishedRequest != null)
            {
                // The pending handle completes even on error and carries that error; clearing the
                // reference lets GetUnfinishedPurchase start a new request.
                m_UnfinishedRequest.isDone = true;
                m_UnfinishedRequest.error  = error;
                m_UnfinishedRequest        = null;
            }
        }

        private SDKAsyncRequest m_UnfinishedRequest;
        private int             m_RetryInitTimes;
    }
}
