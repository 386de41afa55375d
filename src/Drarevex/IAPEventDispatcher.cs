/*
 * Relays the results of payment-related plugin calls to game code. A plugin bridge calls a Process
 * method, which raises the matching event if any handler is attached. Each event reports the
 * plugin id, the caller's context string and an SDKError alongside the payment, product or restore
 * data.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;

namespace Drarevex
{
    public class IAPEventDispatcher
    {
        /// <summary>
        /// This shared instance is created eagerly. SDK.Initialize builds its own
        /// IAPEventDispatcher, so this object and SDK.iapDispatcher are separate and hold separate
        /// handlers.
        /// </summary>
        static private IAPEventDispatcher s_Instance = new IAPEventDispatcher();
        static public IAPEventDispatcher GetInstance()
        {
            return s_Instance;
        }

        /// <summary>
        /// Handlers receive pluginId before context, which is the reverse of the parameter order in
        /// the Process methods.
        /// </summary>
        public event System.Action<PaymentInfo, string/*pluginId*/, string/*context*/, SDKError> onPaymentOver;
        public event System.Action<PaymentInfo, string, string, SDKError> onConsumeOver;
        public event System.Action<IEnumerable<PaymentInfo>, string, string, SDKError> onRestoreOver;
        public event System.Action<IEnumerable<PaymentInfo>, string, string, SDKError> onGetUnfinishedOver;
        public event System.Action<IEnumerable<ProductInfo>, string, string, SDKError> onGetProductListOver;

        public void ProcessPaymentOver(PaymentInfo info, string context, string pluginId, SDKError error)
        {
            // Raising an event with no handlers would throw NullReferenceException, so the call is
            // skipped and the result is dropped.
            if (null != onPaymentOver)
                onPaymentOver(info, pluginId, context, error);
        }

        public void ProcessRestoreOver(IEnumerable<PaymentInfo> results, string context, string pluginId, SDKError error)
        {
            if (null != onRestoreOver)
                onRestoreOver(results, pluginId, context, error);
        }

        public void ProcessConsumeOver(PaymentInfo paymentInfo, string context, string pluginId, SDKError error)
        {
            if (null != onConsumeOver)
                onConsumeOver(paymentInfo, pluginId, context, error);
        }

        public void ProcessGetUnfinishedOver(IEnumerable<PaymentInfo> allPaymentInfo, string context, string pluginId, SDKError error)
        {
            if (null != onGetUnfinishedOver)
                onGetUnfinishedOver(allPaymentInfo, pluginId, context, error);
        }

        public void ProcessGetProductListOver(IEnumerable<ProductInfo> allProductInfo, string context, string pluginId, SDKError error)
        {
            if (null != onGetProductListOver)
                onGetProductListOver(allProductInfo, pluginId, context, error);
        }
    }
}
