/*
 * A payment reported by a pay channel: its ids, the request's payload and description, and the
 * receipt and signature that the game server verifies.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class PaymentInfo
    {
        public string paymentId;
        public string productId;
        public string payload;
        public string desc;
        public string purchaseReceipt;
        public string purchaseSignature;
        public string purchaseInfo;
        public int count;
    }
}
