/*
 * In-app payment service. Every request answers later through SDK.iapDispatcher with the caller's
 * context.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;

namespace Drarevex
{
    public interface IPayChannel : IServiceProvider
    {
        void Pay(PARAMPay payment, string context);
        void Restore(string context);
        void Consume(PaymentInfo info, string context);
        void RequestUnfinished(string context);
        void RequestProductList(List<ProductInfo> products, string context);
    }
}
