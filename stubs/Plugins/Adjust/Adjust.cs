// Stands in for the Adjust SDK (com.adjust.sdk): the Adjust component (root of the "Adjust" resource prefab) and
// AdjustEvent. State only: tracked events are kept and logged, and the device's adid is derived from the data folder.
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public string eventToken;
        public string transactionId;
        public double? revenue;
        public string currency;
        public readonly Dictionary<string, string> callbackParameters = new Dictionary<string, string>();

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void addCallbackParameter(string key, string value) { callbackParameters[key] = value; }

        public void setTransactionId(string transactionId) { this.transactionId = transactionId; }

        public void setRevenue(double amount, string currency) { revenue = amount; this.currency = currency; }
    }

    public class Adjust : MonoBehaviour
    {
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            TrackedEvents.Add(adjustEvent);
            Debug.Log("[Adjust] event " + adjustEvent.eventToken);
        }

        public static string getAdid()
        {
            return System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath ?? ""))).ToLowerInvariant();
        }
    }
}
