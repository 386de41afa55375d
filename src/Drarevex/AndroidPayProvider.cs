/*
 * Native pay channel. Requests go to the Java caller, with payments and products as JSON and the
 * product list as its ids; results come back as PaymentOver, ConsumeOver, RestoreOver,
 * GetUnfinishedOver and GetProductListOver messages.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;
using UnityEngine;

namespace Drarevex
{
    public class AndroidPayProvider : AndroidServiceProvider, IPayChannel
    {
        public AndroidPayProvider(AndroidJavaObject caller, PluginDefine[] plugins) : base(caller, plugins)
        {}

        public void Pay(PARAMPay payment, string context)
        {
            m_Caller.Call("pay", JsonUtility.ToJson(payment), context);
        }

        public void Restore(string context)
        {
            m_Caller.Call("restore", context);
        }

        public void Consume(PaymentInfo info, string context)
        {
            m_Caller.Call("consume", JsonUtility.ToJson(info), context);
        }

        public void RequestUnfinished(string context)
        {
            m_Caller.Call("requestUnfinished", context);
        }

        public void RequestProductList(List<ProductInfo> products, string context)
        {
            m_Caller.Call("requestProductList", products.Select(p => true, p => p.productId).ToArray(), context);
        }
    }
}
