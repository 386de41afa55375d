/*
 * Purchase details of an "inAppPurchase" data-stat event; revenue is in US cents.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class DataStatPurchase
    {
        public string paymentId;
        public int revenue;
    }
}
