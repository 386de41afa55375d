/*
 * Sends game events to Adjust, translating each event id into the Adjust token configured for it.
 * Configure must run first, because it fills the event-to-token map that TrackEvent depends on.
 * Initialize then creates the Adjust agent object from the "Adjust" resource, and Dispose destroys
 * it. Once Dispose runs, the service and plugin queries return null. A tracked event takes its
 * callback parameters from the JSON in info. The "inAppPurchase" event also gets a transaction id
 * and a USD revenue.
 */
using System;
using System.Collections.Generic;
using com.adjust.sdk;
using UnityEngine;

namespace Drarevex
{
    using Drarevex.PluginStructs;

    public class AdjustPlugin : IManagedPlugin, IDataStatProvider, IServiceProvider
    {
        #region Implement IManagedPlugin
        private class Config
        {
            public PluginDefine myDefine;
        }
        /// <summary>
        /// Holds the plugin description that Configure builds and that the service queries return.
        /// </summary>
        private Config m_Config = new Config();

        public void Dispose ()
        {
            m_Disposed = true;
            MonoBehaviour.DestroyImmediate (m_Agent);
        }

        public List<IServiceProvider> GetAllServices ()
        {
            if (!m_Disposed)
            {
                List<IServiceProvider> allServices = new List<IServiceProvider> ();
                allServices.Add (this);
                return allServices;
            }
            return null;
        }

        /// <summary>
        /// Must run once per instance, because Dictionary.Add throws when an event id is already
        /// mapped. The services entries are converted to ints for allService. When "events" is
        /// present, it must be an object that maps event ids to tokens.
        /// </summary>
        public void Configure (Dictionary<string, object> config)
        {
            m_Config.myDefine = new PluginDefine ();
            m_Config.myDefine.pluginId = Convert.ToString ((config).GetDefault ("id", string.Empty));
            m_Config.myDefine.allService = ((config).GetDefault ("services", new List<object> ()) as List<object>).Select (e => true, e => Convert.ToInt32 (e)).ToArray ();
            m_Config.myDefine.pluginLocation = EPluginLocation.CSharpCode;
            m_Config.myDefine.pluginType = "AdjustPlugin";
            m_Config.myDefine.pluginVersion = "1.0";

            if (config.ContainsKey ("events"))
            {
                var events = config ["events"] as Dictionary<string, object>;
                foreach (var item in events)
                {
                    m_EventMap.Add (item.Key, Convert.ToString (item.Value));
                }
                
            }
        }

        /// <summary>
        /// The agent is cloned from the "Adjust" prefab under Resources. It is renamed "Adjust" so
        /// that it has a fixed name in the scene.
        /// </summary>
        public void Initialize ()
        {
            m_Agent = MonoBehaviour.Instantiate (Resources.Load ("Adjust")) as GameObject;
            m_Agent.name = "Adjust";

        }
        #endregion // Implement IManagedPlugin

        #region Implement IDataStatProvider

        /// <summary>
        /// An event id with no configured token is dropped after a warning, so nothing reaches
        /// Adjust for it.
        /// </summary>
        public void TrackEvent (string eventId, long secondsInUTC, string info)
        {
            string token = null;
            if (!m_EventMap.TryGetValue (eventId, out token))
            {
                SDK.FormatWarning ("AdjustPlugin.TrackEvent ----> no adjust token for event {0}, adjust will not stat this event", eventId);
                return;
            }
            AdjustEvent eventTracker = new AdjustEvent (token);
            Dictionary<string, object> tParam = null;
            // Only a JSON object becomes callback parameters. Empty info, or JSON that is not an
            // object, leaves tParam null and the event is sent without parameters.
            if (!string.IsNullOrEmpty (info))
            {
                tParam = MiniJSON.Json.Deserialize (info) as Dictionary<string, object>;

            }
            if (tParam != null)
            {
                foreach (var item in tParam)
                {
                    object tValue = item.Value;
                    string pValue = null;
                    // Nested values are sent back as JSON text and scalars as their ToString,
                    // while null values are skipped. For example, {"level":3,"items":[1,2]}
                    // becomes the parameters level="3" and items="[1,2]".
                    if (tValue is List<object> || tValue is Dictionary<string, object>)
                    {
                        pValue = MiniJSON.Json.Serialize (tValue);
                    }
                    else if (tValue != null)
                    {
                        pValue = tValue.ToString ();
                    }

                    if (pValue != null)
                    {
                        eventTracker.addCallbackParameter (item.Key, pValue);
                    }
                }
            }

            switch (eventId)
            {
            case "inAppPurchase":
                {
                    // The same info string is read again as a DataStatPurchase. If the result is
                    // null, the code falls through to the plain event send below.
                    DataStatPurchase purchase = JsonUtility.FromJson<DataStatPurchase> (info);
                    if (purchase == null)
                    {
                        SDK.FormatWarning ("AdjustPlugin.TrackEvent ----> purchase info is not valid, info is:{0}, we will treat this as a normal event", info);
                    }
                    else
                    {
                        eventTracker.setTransactionId (purchase.paymentId);
                        // Revenue is divided by 100 before it is reported, so a revenue of 499 is
                        // sent as 4.99 USD.
                        eventTracker.setRevenue (purchase.revenue / 100f, "USD");
                        Adjust.trackEvent (eventTracker);
                    }
                }
                break;
            }

            Adjust.trackEvent (eventTracker);
            SDK.FormatDebug ("AdjustPlugin.TrackEvent ----> event {0} sent, token:{1}, param:{2}", eventId, token, info);
        }

        /// <summary>
        /// Returns the device identifier that the Adjust SDK holds.
        /// </summary>
        public string GetTrackeeID ()
        {
            return Adjust.getAdid ();
        }
        #endregion // Implement IDataStatProvider

        #region Implement IServiceProvider
        public IEnumerable<PluginDefine> GetAllPlugin ()
        {
            if (!m_Disposed)
                return new PluginDefine[] { m_Config.myDefine};
            else
                return null;
        }

        public IEnumerable<PluginDefine> GetAllPluginFilted (PluginFilter filter)
        {
            if (m_Disposed || !CanPassFilter (filter))
                return null;

            return new PluginDefine[] { m_Config.myDefine };
        }
        /// <summary>
        /// A null filter lets this plugin through. Otherwise the filter decides by pluginId.
        /// </summary>
        public bool CanPassFilter (PluginFilter filter)
        {
            return (filter == null || filter.PassFilter (m_Config.myDefine.pluginId));
        }
        private bool m_Disposed = false;

        public PluginFilter PluginFilter
        {
            get;
            set;
        }

        public void DisposePlugin (string pluginId)
        {

        }

        public bool HasFunction (string functionId)
        {
            return false;
        }

        public RETFunctionCallResult CallFunction (string functionId, object parameter)
        {
            return null;
        }
        #endregion // Implement IServiceProvider

        /// <summary>
        /// The scene instance created by Initialize and destroyed by Dispose.
        /// </summary>
        private GameObject m_Agent;
        /// <summary>
        /// Maps a game event id to its Adjust token. Only Configure fills it.
        /// </summary>
        private Dictionary<string, string> m_EventMap = new Dictionary<string, string> ();
    }
}
