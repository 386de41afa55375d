/*
 * Serves banner, interstitial and rewarded video ads through Google Mobile Ads, but only for ad
 * units whose pluginId matches the configured id. An ad unit is created the first time any request
 * names it. Creation builds the matching SDK ad object and attaches this class's handlers. The
 * unit is stored twice: by unit id, and by SDK object so that a callback's sender leads back to
 * its unit. PreloadAds starts an asynchronous load, and the result reaches the dispatcher through
 * OnAdLoaded or OnAdLoadFail. PlayAds shows only a ready unit. Closing an ad reports play
 * finished, and a reward reports watched, both carrying the context given to PlayAds. Dispose
 * destroys every unit and empties both maps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

namespace Drarevex
{
    using Drarevex.PluginStructs;

    /// <summary>
    /// advertise plugin , implemented by Admob plugin
    /// support interstitial ,banner and rewardvideo ads
    /// every ad now be treat as a separate unit
    /// </summary>
    public class AdmobPlugin : IManagedPlugin, IAdsProvider, IServiceProvider
    {

        /// <summary>
        /// After this runs, GetAllServices returns null and every unit created so far has been
        /// disposed.
        /// </summary>
        public void Dispose ()
        {
            m_Disposed = true;

            UnloadAds ();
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
        /// The id is read with "as string", so an id that is not a string leaves pluginId null.
        /// Requests are matched against pluginId, so no request matches until this has run.
        /// </summary>
        public void Configure (Dictionary<string, object> config)
        {
            m_Config.myDefine.pluginId = (config).GetDefault ("id", string.Empty) as string;
            m_Config.weight = Convert.ToInt32((config).GetDefault ("weight", 0));
            m_Config.myDefine.pluginLocation = EPluginLocation.CSharpCode;
            m_Config.myDefine.pluginType = "AdmobPlugin";
            m_Config.myDefine.pluginVersion = "1.1";
            List<object> services = (config).GetDefault("services",new List<object>()) as List<object>;
            m_Config.myDefine.allService = services.Select(e => true, e => Convert.ToInt32(e)).ToArray();
            SDK.FormatDebug  ("AdmobPlugin.Configure ----> configure is\n{0}", m_Config.ToString ());
        }

        public void Initialize ()
        {
            // we won't cache ads here, preload ads should be implied where it shoud be , using PreloadAds method
        }
     
        #region Implement IAdsProvider
        /// <summary>
        /// Requests for another plugin's unit are ignored. An unsupported ad type is reported at
        /// once as a failed load. Otherwise, Cache only starts the SDK load, and the dispatcher
        /// hears the result later from a load callback.
        /// </summary>
        public void PreloadAds (PARAMPreloadAds preloadParam)
        {
            if (preloadParam.adsUnit.pluginId != m_Config.myDefine.pluginId)
                return;

            AdUnit adunit = GetOrCreateAdUnit (preloadParam.adsUnit);
            if (adunit == null)
            {
                SDK.GetInstance ().adsDispatcher.ProcessAdsLoaded (preloadParam.adsUnit, new SDKError (SDKErrNo.AdsTypeNotSupport, 0, "don't support such type"));
                return;
            }
            adunit.Cache ();
        }

        /// <summary>
        /// Returns true whenever the unit belongs to this plugin, even when nothing is shown. Every
        /// failure is reported to the dispatcher with the caller's context.
        /// </summary>
        public bool PlayAds (PARAMPlayAds param, string context)
        {
            if (param.adsUnit.pluginId != m_Config.myDefine.pluginId)
                return false;

            AdUnit adunit = GetOrCreateAdUnit (param.adsUnit);
            if (adunit == null)
            {
                SDK.GetInstance ().adsDispatcher.ProcessAdsPlayFinished (param.adsUnit, context, new SDKError (SDKErrNo.AdsTypeNotSupport, 0, "don't support such type"));
                return true;
            }
            if (adunit.IsReady ())
            {
                // Stored before Play, so that OnAdClosed and OnAdRewarded can report the context
                // of this play.
                adunit.playContext = context;
                adunit.Play ();
            }
            else
            {
                SDK.GetInstance ().adsDispatcher.ProcessAdsPlayFinished (param.adsUnit, context, new SDKError (SDKErrNo.AdsNotLoaded, 0, "ads not ready"));
            }
            return true;
        }

        /// <summary>
        /// Asking about a new unit id creates its unit but starts no load, so the answer for it is
        /// false.
        /// </summary>
        public bool IsAdsReady (AdsUnitDefine adsUnit)
        {
            if (adsUnit.pluginId != m_Config.myDefine.pluginId) 
                return false;
            AdUnit unit = GetOrCreateAdUnit (adsUnit);
            return unit != null && unit.IsReady ();
        }
        #endregion // Implement IAdsProvider

        #region Implement IServiceProvider
        public IEnumerable<PluginDefine> GetAllPlugin ()
        {
            List<PluginDefine> ret = new List<PluginDefine> ();
            ret.Add (m_Config.myDefine);
            return ret;
        }

        public IEnumerable<PluginDefine> GetAllPluginFilted (PluginFilter filter)
        {
            if (!CanPassFilter (filter))
                return null;
            return GetAllPlugin ();
        }

        public bool CanPassFilter (PluginFilter filter)
        {
            return (filter == null || filter.PassFilter (m_Config.myDefine.pluginId));
        }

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
    

        private bool m_Disposed = false;

        public RETFunctionCallResult CallFunction (string functionId, object parameter)
        {
            return null;
        }
        #endregion // Implement IServiceProvider

        #region AdUnit class
        /// <summary>
        /// Reads the unit id from the "id" entry of a configuration map, converted to a string.
        /// </summary>
        private class AdsUnitConfig
        {
            public string unitId;



            public AdsUnitConfig (Dictionary<string, object> config)
            {
                unitId = Convert.ToString ((config).GetDefault ("id", string.Empty));
            }

            public override string ToString ()
            {
                return string.Format ("[AdsUnitConfig unitId:{0}]", unitId);
            }
        }


        /// <summary>
        /// Base class for one ad slot, and all of its methods do nothing. loadedCount is raised by
        /// load callbacks and lowered by each Play, but never below zero. playContext keeps the
        /// context of the most recent PlayAds.
        /// </summary>
        private class AdUnit
        {

            public AdsUnitDefine unitDefine;
            public int loadedCount;

            public string playContext;

            public int openedCount;
            public bool disposed;

            public bool isProcessing;

            public AdUnit (AdsUnitDefine config)
            {
                loadedCount = 0;
                openedCount = 0;
                unitDefine = config;
                disposed = false;
            }

            public virtual void Cache ()
            {
            }
            public virtual void Play ()
            {
            }
            public virtual bool IsReady ()
            {
                return false;
            }
            public virtual void Dispose ()
            {
            }
        }

        /// <summary>
        /// Readiness is taken straight from the SDK's IsLoaded, not from loadedCount.
        /// </summary>
        private class InterstitialAdUnit : AdUnit
        {
            public InterstitialAdUnit (AdsUnitDefine config, InterstitialAd ad) : base (config)
            {
                agent = ad;
            }

            public override void Cache ()
            {
                base.Cache ();

                agent.LoadAd (new AdRequest.Builder ().Build ());
            }

            public override void Play ()
            {
                agent.Show ();
                if (loadedCount > 0)
                    loadedCount--;
            }

            public override bool IsReady ()
            {
                return agent.IsLoaded ();
            }

            public override void Dispose ()
            {
                agent.Destroy ();
                agent = null;
                disposed = true;
        }

            public InterstitialAd agent;
        }

        /// <summary>
        /// The agent is RewardBasedVideoAd.Instance, which is shared by every rewarded unit, and
        /// the unit id is supplied at load time instead. That shared object is also the key in
        /// m_AllAdUnitIndexByAdObject, so a second rewarded unit id makes Dictionary.Add throw.
        /// Only one rewarded unit id works per plugin instance.
        /// </summary>
        private class RewardVideoAdUnit : AdUnit
        {
            public RewardVideoAdUnit (AdsUnitDefine config, RewardBasedVideoAd ad) : base (config)
            {
                agent = ad;
            }

            public override void Cache ()
            {
                base.Cache ();
                agent.LoadAd (new AdRequest.Builder ().Build (), unitDefine.unitId);
            }

            public override void Play ()
            {
                agent.Show ();
                if (loadedCount > 0)
                    loadedCount--;
            }

            public override bool IsReady ()
            {
                return agent.IsLoaded ();
            }

            /// <summary>
            /// Only drops the reference, because the shared instance is not destroyed here.
            /// </summary>
            public override void Dispose ()
            {
                agent = null;
                disposed = true;
            }

            public RewardBasedVideoAd agent;
        }

        /// <summary>
        /// A top-positioned standard banner.
        /// </summary>
        private class BannerAdUnit : AdUnit
        {
            public BannerAdUnit (AdsUnitDefine config, BannerView ad) : base (config)
            {
                agent = ad;
            }

            public override void Cache ()
            {
                base.Cache ();
                agent.LoadAd (new AdRequest.Builder ().Build ());
            }

            public override void Play ()
            {
                agent.Show ();
                if (loadedCount > 0)
                    loadedCount--; // the banner ad won't be load in ad callback
            }

            /// <summary>
            /// Readiness comes from the callback count. For example, two OnAdLoaded calls give
            /// loadedCount 2, and two Plays bring it back to 0, so IsReady is false again.
            /// </summary>
            public override bool IsReady ()
            {
                return loadedCount > 0;
            }

            public override void Dispose ()
            {
                agent.Destroy ();
                agent = null;
                disposed = true;
            }

            public BannerView agent;
        }
        #endregion // AdUnit class

        private Config m_Config = new Config ();

        /// <summary>
        /// Configuration for the plugin. ToString prints only myDefine.
        /// </summary>
        private class Config
        {
            public PluginDefine myDefine = new PluginDefine ();
            public int weight = 0;
            public int maxRetryCacheCount = 3;
            public float retryCacheWaitSeconds = 1f;
            
            public override string ToString ()
            {
                return string.Format ("[AdmobPlugin.Config myDefine:{0}]", myDefine.ToString ());
            }
        }

        /// <summary>
        /// A reverse index from the SDK ad object to its unit. Callbacks receive the SDK object as
        /// sender and find their unit through it.
        /// </summary>
        private Dictionary<object, AdUnit> m_AllAdUnitIndexByAdObject = new Dictionary<object, AdUnit> ();
        /// <summary>
        /// One unit per unit id. A later request with the same id but a different type gets the
        /// existing unit back.
        /// </summary>
        private Dictionary<string, AdUnit> m_AllAdUnitMap = new Dictionary<string, AdUnit> ();

        /// <summary>
        /// Returns null for an ad type it does not handle. Nothing is cached in that case, so each
        /// such request repeats the warning and the switch.
        /// </summary>
        private AdUnit GetOrCreateAdUnit (AdsUnitDefine define)
        {
            AdUnit existedUnit = null;
            if (!m_AllAdUnitMap.TryGetValue (define.unitId, out existedUnit))
            {
                SDK.FormatWarning ("AdmobPlugin.GetOrCreateAdUnit ----> create unit {0}", define.ToString());
                switch (define.type)
                {
                case PARAMPreloadAds.EAdsType.Banner:
                    {
                        var ad = new BannerView (define.unitId, AdSize.Banner, AdPosition.Top);
                        ad.OnAdClosed         += OnAdClosed;
                        ad.OnAdFailedToLoad   += OnAdLoadFail;
                        ad.OnAdLeavingApplication += OnAdLeaveApplication;
                        ad.OnAdLoaded         += OnAdLoaded;
                        ad.OnAdOpening        += OnAdOpening;
                        existedUnit = new BannerAdUnit(define, ad);
                        m_AllAdUnitIndexByAdObject.Add (ad, existedUnit);
                        break;
                    }
                case PARAMPreloadAds.EAdsType.Interstitial:
                    {
                        var ad = new InterstitialAd(define.unitId);
                        ad.OnAdClosed         += OnAdClosed;
                        ad.OnAdFailedToLoad   += OnAdLoadFail;
                        ad.OnAdLeavingApplication += OnAdLeaveApplication;
                        ad.OnAdLoaded         += OnAdLoaded;
                        ad.OnAdOpening        += OnAdOpening;
                        existedUnit = new InterstitialAdUnit(define, ad);
                        m_AllAdUnitIndexByAdObject.Add (ad, existedUnit);
                        break;
                    }
                case PARAMPreloadAds.EAdsType.RewardVideo:
                    {
                        var ad = RewardBasedVideoAd.Instance;
                        ad.OnAdClosed         += OnAdClosed;
                        ad.OnAdFailedToLoad   += OnAdLoadFail;
                        ad.OnAdLeavingApplication += OnAdLeaveApplication;
                        ad.OnAdLoaded         += OnAdLoaded;
                        ad.OnAdOpening        += OnAdOpening;
                        ad.OnAdRewarded       += OnAdRewarded; // only reward video unit have this callback, interesting.
                        existedUnit = new RewardVideoAdUnit(define, ad);
                        m_AllAdUnitIndexByAdObject.Add (ad, existedUnit);
                        break;
                    }
                }


                if (existedUnit != null)
                {
                    m_AllAdUnitMap.Add (define.unitId, existedUnit);
                }
            }
            return existedUnit;
        }

        /// <summary>
        /// Disposes every unit and then clears both maps. The next request for any unit id builds a
        /// new SDK object.
        /// </summary>
        private void UnloadAds ()
        {
            foreach (var item in m_AllAdUnitMap ) {
                RewardVideoAdUnit rewardUnit = item.Value as RewardVideoAdUnit;
                if (rewardUnit != null && rewardUnit.agent != null)
                {
                    rewardUnit.agent.OnAdClosed         -= OnAdClosed;
                    rewardUnit.agent.OnAdFailedToLoad   -= OnAdLoadFail;
                    rewardUnit.agent.OnAdLeavingApplication -= OnAdLeaveApplication;
                    rewardUnit.agent.OnAdLoaded         -= OnAdLoaded;
                    rewardUnit.agent.OnAdOpening        -= OnAdOpening;
                    rewardUnit.agent.OnAdRewarded       -= OnAdRewarded;
                }
                item.Value.Dispose ();
            }
            m_AllAdUnitIndexByAdObject.Clear ();
            m_AllAdUnitMap.Clear ();
        }

        // find a ad unit whose agent is the params
        private AdUnit GetAdUnitByAdObject (object adObject)
        {
            AdUnit rel = null;
            if (m_AllAdUnitIndexByAdObject.TryGetValue (adObject, out rel))
            {
                return rel;
            }
            return null;
        }
      
        #region Ad Callback
        /// <summary>
        /// Senders that are not found in the index are ignored. A null error tells the dispatcher
        /// that the load succeeded.
        /// </summary>
        void OnAdLoaded (object sender, EventArgs args)
        {
            SDK.FormatWarning ("AdmobPlugin.OnAdLoaded");
            AdUnit adunit = GetAdUnitByAdObject (sender);
            if (adunit != null)
            {
                adunit.loadedCount++;
                SDK.GetInstance ().adsDispatcher.ProcessAdsLoaded (adunit.unitDefine, null);
            }
            
        }

        void OnAdLoadFail (object sender, EventArgs args)
        {
            // The message from the event arguments is logged and then sent to the dispatcher as
            // the provider error.
            AdFailedToLoadEventArgs realArgs = args as AdFailedToLoadEventArgs;
            SDK.FormatWarning ("AdmobPlugin.OnAdLoadFail {0} ", realArgs.Message);
            AdUnit adunit = GetAdUnitByAdObject (sender);
            if (adunit != null)
            {
                SDK.GetInstance ().adsDispatcher.ProcessAdsLoaded (adunit.unitDefine, new SDKError() {err = SDKErrNo.AdsProviderError,channelErrno = 0,errmsg = realArgs.Message });
            }
        }

        /// <summary>
        /// Reports play finished with no error and with the context saved by PlayAds. This is the
        /// only success path for PlayAds.
        /// </summary>
        void OnAdClosed (object sender, EventArgs args)
        {
            SDK.FormatWarning ("AdmobPlugin.OnAdClosed");
            AdUnit adunit = GetAdUnitByAdObject (sender);
            if (adunit != null)
            {
                string finalPlayContext = adunit.playContext;
                SDK.GetInstance ().adsDispatcher.ProcessAdsPlayFinished (adunit.unitDefine, finalPlayContext, null);
            }
        }

        /// <summary>
        /// Only logs; no unit state changes.
        /// </summary>
        void OnAdLeaveApplication (object sender, EventArgs args)
        {
            SDK.FormatWarning ("AdmobPlugin.OnAdLeaveApplication");
        }

        /// <summary>
        /// Only logs; no unit state changes.
        /// </summary>
        void OnAdOpening (object sender, EventArgs args)
        {
            SDK.FormatWarning ("AdmobPlugin.OnAdOpening");
        }

        /// <summary>
        /// Reports the reward separately from completion. OnAdClosed still sends the play-finished
        /// report afterwards.
        /// </summary>
        void OnAdRewarded (object sender, Reward reward) // only reward video unit have this
        {

            SDK.FormatDebug ("AdmobPlugin.OnAdRewarded");
            AdUnit adunit = GetAdUnitByAdObject (sender);
            if (adunit != null)
            {
                SDK.GetInstance ().adsDispatcher.ProcessAdsWatched (adunit.unitDefine, adunit.playContext);
            }
            else
            {
                SDK.FormatWarning ("AdmobPlugin.OnAdRewarded ----> no reward video unit exists to handle this, that very odd."); 
            }
        }
        #endregion // Ad Callback
    }
}
