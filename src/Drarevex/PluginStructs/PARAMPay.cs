/*
 * One purchase request for a pay channel. payload travels with the payment and comes back in
 * PaymentInfo.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class PARAMPay
    {
        public string payload;
        public string productId;
        public string desc;
        public int count;
    }
}
