/*
 * Bridges the game's ad dispatcher to the ironSource SDK for interstitial and rewarded video ads.
 * Configure must run before Initialize, and Initialize before any PreloadAds call. Configure reads
 * the plugin id, the app key and the service list. Initialize starts the SDK, subscribes to its
 * events and creates a persistent object that carries the IronSourceScript poller. PreloadAds and
 * PlayAds accept only units whose pluginId matches and record each unit by ad type. SDK callbacks
 * look that unit up by type and report load, finish and reward results to the dispatcher, together
 * with the play context saved by PlayAds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Drarevex;

namespace Drarevex
{
	/// <summary>
	/// Polls the SDK every few seconds for units queued by AddLoadingAds and reports each ready one
	/// to the dispatcher as loaded, so a unit whose availability was already settled before it was
	/// queued still gets a loaded report.
	/// </summary>
	public class IronSourceScript : MonoBehaviour
	{
		/// <summary>
		/// Starts at zero, so the first Update polls at once and then waits a full updateDelta.
		/// </summary>
		float deltaToNextUpdate;
		/// <summary>
		/// Seconds between polls.
		/// </summary>
		float updateDelta = 10.0f;
		/// <summary>
		/// Units waiting for a readiness check; AddLoadingAds keeps at most one entry per GetKey
		/// value.
		/// </summary>
		List<PluginStructs.AdsUnitDefine> adsToNotifyWhenReady = new List<PluginStructs.AdsUnitDefine>();

		void Update()
		{
			// Unscaled time keeps polling going while Time.timeScale is zero, for example when the
			// game is paused.
			deltaToNextUpdate -= Time.unscaledDeltaTime;
			if(deltaToNextUpdate <= 0)
			{
				deltaToNextUpdate = updateDelta;

				// Walks backwards because entries are removed inside the loop.
				for (int i = adsToNotifyWhenReady.Count - 1; i >= 0; --i)
				{
					bool ready = false;
					switch (adsToNotifyWhenReady[i].type)
					{
					case (int)SDKDefine.EAdsType.Interstitial:
						ready = IronSource.Agent.isInterstitialReady();
						break;
					case (int)SDKDefine.EAdsType.RewardVideo:
						ready = IronSource.Agent.isRewardedVideoAvailable();
						break;
					// Banners need no load, so a queued banner is always reported.
					case (int)SDKDefine.EAdsType.Banner:
						ready = true;
						break;
					}

					if(ready)
					{
						SDK.GetInstance().adsDispatcher.ProcessAdsLoaded(adsToNotifyWhenReady[i]);
					}
					// Every entry is dropped after one check, ready or not. For example, if a
					// rewarded unit is queued 3 s after a poll and is still unavailable at the
					// next poll 7 s later, it is removed without a report, and only
					// RewardedVideoAvailabilityChangedEvent can report it afterwards. A type
					// outside the switch stays not ready and is dropped the same way.
					adsToNotifyWhenReady.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Replaces any queued entry with the same key, so preloading one unit twice queues it only
		/// once and keeps the newer define.
		/// </summary>
		public void AddLoadingAds(PluginStructs.AdsUnitDefine define)
		{
			for (int i = adsToNotifyWhenReady.Count - 1; i >= 0; --i)
			{
				if(adsToNotifyWhenReady[i].GetKey() == define.GetKey())
				{
					adsToNotifyWhenReady.RemoveAt(i);
				}
			}

			adsToNotifyWhenReady.Add(define);
		}
	}

	/// <summary>
	/// One instance serves as plugin, ads provider and its own single service. The SDK events carry
	/// no unit, so the last unit recorded for each ad type stands for every callback of that type.
	/// </summary>
	public class IronSourcePlugin : IManagedPlugin, IAdsProvider, IServiceProvider
	{
		/// <summary>
		/// Set by Dispose; after that GetAllServices returns null instead of this instance.
		/// </summary>
		bool m_Disposed = false;
		/// <summary>
		/// Holds the context given to PlayAds until the interstitial closes or fails to show, then
		/// it is cleared.
		/// </summary>
		string m_InterstitialPlayContext;
		/// <summary>
		/// Holds the context given to PlayAds for rewarded video. It is cleared only on show
		/// failure; otherwise the next PlayAds replaces it, so both the ended and the rewarded
		/// callbacks can read it.
		/// </summary>
		string m_RewardVideoPlayContext;

		/// <summary>
		/// Settings filled by Configure. myDefine is also the plugin description returned by
		/// GetAllPlugin.
		/// </summary>
		class Config
		{
			public PluginStructs.PluginDefine myDefine = new PluginStructs.PluginDefine();

			public string appKey;

			public override string ToString ()
			{
				return string.Format ("[IronSourcePlugin.Config myDefine:{0}]", myDefine.ToString());
			}
		}

		private Config m_Config = new Config();

		//parameters
		List<PluginStructs.AdsUnitDefine> m_AdsDefines = new List<PluginStructs.AdsUnitDefine>();

		/// <summary>
		/// The poller created in Initialize; it stays null before that call, and PreloadAds for
		/// rewarded video uses it.
		/// </summary>
		IronSourceScript m_Agent;

		#region implement IManagedPlugin
		/// <summary>
		/// Removes exactly the handlers Initialize added, so SDK callbacks stop reaching this
		/// instance.
		/// </summary>
		public void Dispose ()
		{
			m_Disposed = true;

			if(null != m_Agent)
			{
				GameObject.Destroy(m_Agent.gameObject);
			}

			IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialAdReadyEvent;
			IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialAdLoadFailedEvent;
			IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialAdShowSucceededEvent;
			IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailedEvent;
			IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
			IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
			IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
			IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
			IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
			IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
			IronSourceEvents.onRewardedVideoAdStartedEvent -= RewardedVideoAdStartedEvent;
			IronSourceEvents.onRewardedVideoAdEndedEvent -= RewardedVideoAdEndedEvent;
			IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
			IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
			IronSourceEvents.onBannerAdLoadedEvent -= BannerAdLoadedEvent;
			IronSourceEvents.onBannerAdLoadFailedEvent -= BannerAdLoadFailedEvent;
			IronSourceEvents.onBannerAdClickedEvent -= BannerAdClickedEvent;
			IronSourceEvents.onBannerAdScreenPresentedEvent -= BannerAdScreenPresentedEvent;
			IronSourceEvents.onBannerAdScreenDismissedEvent -= BannerAdScreenDismissedEvent;
			IronSourceEvents.onBannerAdLeftApplicationEvent -= BannerAdLeftApplicationEvent;				
		}

		public List<IServiceProvider> GetAllServices ()
		{
			if(m_Disposed) 
				return null;

			List<IServiceProvider> serviceList = new List<IServiceProvider>();
			serviceList.Add(this);
			return serviceList;
		}

		/// <summary>
		/// A missing id or appKey becomes an empty string. Each entry under services is passed
		/// through Convert.ToInt32, so boxed longs or numeric strings such as "3" are accepted as
		/// well as ints.
		/// </summary>
		public void Configure (Dictionary<string, object> config)
		{
			// The as string cast yields null when the id is not a string, and then no unit's
			// pluginId matches it.
			m_Config.myDefine.pluginId = config.GetDefault("id", string.Empty) as string;
			m_Config.myDefine.pluginLocation = EPluginLocation.CSharpCode;
			m_Config.myDefine.pluginType = "IronSourcePlugin";
			m_Config.myDefine.pluginVersion = "1.0";

			// Convert.ToString also accepts a numeric app key.
			m_Config.appKey = Convert.ToString(config.GetDefault("appKey", string.Empty));

			var serviceIds = config.GetDefault("services", new List<object>()) as List<object>;
			m_Config.myDefine.allService = serviceIds.Select(e=>true, e=>Convert.ToInt32(e)).ToArray();

			SDK.FormatDebug("IronSourcePlugin.Configure ---->configure is\n{0}", m_Config.ToString());
		}

		/// <summary>
		/// The SDK is started only for rewarded video and interstitial units; banner handlers are
		/// subscribed but have empty bodies.
		/// </summary>
		public void Initialize ()
		{
			 // Initialization
			IronSource.Agent.init (m_Config.appKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);

			IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
			IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
			IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
			IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
			IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
			IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
			IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
			IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
			IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
			IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
			IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
			IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
			IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
			IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
			IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
			IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
			IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
			IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
			IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
			IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;

			// This object hosts the SDK's IronSourceEvents component and the poller;
			// DontDestroyOnLoad keeps both alive across scene loads.
			GameObject go = new GameObject("IronSourceEvents");
			m_Agent = go.AddComponent<IronSourceScript>();
			go.AddComponent<IronSourceEvents>();
			GameObject.DontDestroyOnLoad(go);
		}
		#endregion

		#region implement IAdsProvider

		/// <summary>
		/// A unit belonging to another plugin is ignored. The unit is recorded first, so load
		/// callbacks for its type can find it.
		/// </summary>
		public void PreloadAds (PluginStructs.PARAMPreloadAds preloadParam)
		{
			if(preloadParam.adsUnit.pluginId != m_Config.myDefine.pluginId)
				return;
			SetAdsUnitDefine(preloadParam.adsUnit);

			switch (preloadParam.adsUnit.type)
			{
			case (int)SDKDefine.EAdsType.Interstitial:
				IronSource.Agent.loadInterstitial();
				SDK.FormatDebug("IronSourcePlugin.PreloadAds ----> load interstitial ads {0}", preloadParam.adsUnit.unitId);
				break;
			// No explicit load call is made. The unit is queued so that the poller reports it if
			// the SDK already has a video available.
			case (int)SDKDefine.EAdsType.RewardVideo:
				SDK.FormatDebug("IronSourcePlugin.PreloadAds ----> no need to load reward video because it is loaded automaticlly");
				m_Agent.AddLoadingAds(preloadParam.adsUnit);
				break;
			case (int)SDKDefine.EAdsType.Banner:
				break;
			}
		}

		/// <summary>
		/// Returns false only when the unit belongs to another plugin. Once the unit matches, the
		/// method returns true even when it reports a failure, meaning this plugin handled the
		/// request.
		/// </summary>
		public bool PlayAds (PluginStructs.PARAMPlayAds param, string context)
		{
			if(param.adsUnit.pluginId != m_Config.myDefine.pluginId)
				return false;
			SetAdsUnitDefine(param.adsUnit);

			bool isReady = IsAdsReady(param.adsUnit);
			// If the unit is not ready, a finished result with an error is reported at once and
			// nothing is shown.
			if(false == isReady)
			{
				SDK.GetInstance().adsDispatcher.ProcessAdsPlayFinished(param.adsUnit, context, new PluginStructs.SDKError(14, 0, "ads not ready"));
				return true;
			}

			switch (param.adsUnit.type)
			{
			case (int)SDKDefine.EAdsType.Interstitial:
				// The context is stored before the show call, so any callback raised during the
				// show can pass it back.
				m_InterstitialPlayContext = context;
				IronSource.Agent.showInterstitial(param.adsUnit.unitId);
				SDK.FormatDebug("IronSourcePlugin.PreloadAds ----> show interstitial ads {0}", param.adsUnit.unitId);
				break;
			case (int)SDKDefine.EAdsType.RewardVideo:
				m_RewardVideoPlayContext = context;
				IronSource.Agent.showRewardedVideo(param.adsUnit.unitId);
				SDK.FormatDebug("IronSourcePlugin.PreloadAds ----> show reward video ads {0}", param.adsUnit.unitId);
				break;
			case (int)SDKDefine.EAdsType.Banner:
				break;
			default:
				SDK.GetInstance().adsDispatcher.ProcessAdsPlayFinished(param.adsUnit, context, new PluginStructs.SDKError(7, 0, "not supported"));
				break;
			}

			return true;
		}

		/// <summary>
		/// Uses the same per-type checks as the poller. Any type not listed, and any unit of
		/// another plugin, counts as not ready.
		/// </summary>
		public bool IsAdsReady(PluginStructs.AdsUnitDefine adsUnit)
		{
			if(adsUnit.pluginId != m_Config.myDefine.pluginId)
				return false;

			bool ready = false;
			switch (adsUnit.type)
			{
			case (int)SDKDefine.EAdsType.Interstitial:
				ready = IronSource.Agent.isInterstitialReady();
				break;
			case (int)SDKDefine.EAdsType.RewardVideo:
				ready = IronSource.Agent.isRewardedVideoAvailable();
				break;
			case (int)SDKDefine.EAdsType.Banner:
				ready = true;
				break;
			}
			return ready;
		}
		#endregion

		#region IPluginController implement
		public IEnumerable<PluginStructs.PluginDefine> GetAllPlugin()
		{
			List<PluginStructs.PluginDefine> result = new List<PluginStructs.PluginDefine>();
			result.Add(m_Config.myDefine);
			return result;
		}

		/// <summary>
		/// Returns null rather than an empty sequence when the filter rejects this plugin's id.
		/// </summary>
		public IEnumerable<PluginStructs.PluginDefine> GetAllPluginFilted(PluginFilter filter)
		{
			if(CanPassFilter(filter))
			{
				return GetAllPlugin();
			}
			return null;
		}

		public bool CanPassFilter (PluginFilter filter)
		{
			// A null filter lets everything pass.
			return null == filter || filter.PassFilter(m_Config.myDefine.pluginId);
		}

		public PluginFilter PluginFilter { get; set; }
		#endregion

		#region IServiceProvider implement
		public void DisposePlugin(string pluginId)
		{
			
		}

		public bool HasFunction(string functionId)
		{
			return false;
		}

		public PluginStructs.RETFunctionCallResult CallFunction(string functionId, object parameter)
		{
			return null;
		}
		#endregion

		#region Event callback
		//Event methods

		//INTERSTITIAL LOAD FAIL
		/**
         * Invoked when Interstitial ad attempt for load has failed. 
        */
		void InterstitialAdLoadFailedEvent(IronSourceError error)
		{
			// Without a recorded interstitial unit the failure is only logged.
			var define = GetAdsUnitDefine((int)SDKDefine.EAdsType.Interstitial);
			SDK.FormatDebug("IronSource.Agent.InterstitialAdLoadFailedEvent FAIL {0}", error.getDescription());
			if(null != define)
			{
				SDK.GetInstance().adsDispatcher.ProcessAdsLoaded(define, new PluginStructs.SDKError(8, error.getCode(), error.getDescription()));
			}
		}
		//INTERSTITIAL DISPLAY SUCCESS
		void InterstitialAdShowSucceededEvent()
		{
			SDK.FormatDebug("IronSource.Agent.InterstitialAdShowSucceededEvent");
		}
		//INTERSTITIAL DISPLAY FAIL
		/**
         * Invoked when the Interstitial Ad Unit has failed to display.
        */
		void InterstitialAdShowFailedEvent(IronSourceError error)
		{
			SDK.FormatDebug("IronSource.Agent.InterstitialAdShowFailedEvent FAIL {0}", error.getDescription());

			var define = GetAdsUnitDefine((int)SDKDefine.EAdsType.Interstitial);
			// The context is read and then cleared, so a later close or failure cannot reuse it.
			var context = m_InterstitialPlayContext;
			m_InterstitialPlayContext = null;
			if(null != define)
			{
				SDK.GetInstance().adsDispatcher.ProcessAdsPlayFinished(define, context, new PluginStructs.SDKError(8, error.getCode(), error.getDescription()));
			}
		}
		//CLICK ON INTERSTITIAL
		/**
         * Invoked when end user clicked on the interstitial ad
        */
		void InterstitialAdClickedEvent()
		{
			SDK.FormatDebug("IronSource.Agent.InterstitialAdClickedEvent");
		}
		//Interstitial screen dismissed
		/**
         * Invoked when the interstitial ad closed and the user goes back to the application screen.
         */
		void InterstitialAdClosedEvent()
		{
			SDK.FormatDebug("IronSource.Agent.InterstitialAdClosedEvent");

			var define = GetAdsUnitDefine((int)SDKDefine.EAdsType.Interstitial);
			var context = m_InterstitialPlayContext;
			m_InterstitialPlayContext = null;
			if(null != define)
			{
				// A null error reports a successful finish.
				SDK.GetInstance().adsDispatcher.ProcessAdsPlayFinished(define, context, null);
			}
		}
		//INTERSTITIAL READY
		void InterstitialAdReadyEvent()
		{
			var define = GetAdsUnitDefine((int)SDKDefine.EAdsType.Interstitial);
			SDK.FormatDebug("IronSource.Agent.InterstitialAdReadyEvent");
			if(null != define)
			{
				SDK.GetInstance().adsDispatcher.ProcessAdsLoaded(define);
			}
		}
		//Invoked when the ad appears on the screen.
		void InterstitialAdOpenedEvent()
		{
			SDK.FormatDebug("IronSource.Agent.InterstitialAdOpenedEvent");
		}

		void RewardedVideoAdOpenedEvent()
		{
			SDK.FormatDebug("IronSource.Agent.RewardedVideoAdOpenedEvent");
		}
		/**
         * Invoked when the video ad was closed and the user goes back to the application screen.
        */
		void RewardedVideoAdClosedEvent()
		{
			SDK.FormatDebug("IronSource.Agent.RewardedVideoAdClosedEvent");
		}
		//@param available - value of true indicates that video is available 
		//and value of false indicates that video is not available.
		void RewardedVideoAvailabilityChangedEvent(bool available)
		{
			SDK.FormatDebug("IronSource.Agent.RewardedVideoAvailabilityChangedEvent {0}", available);
			var define = GetAdsUnitDefine((int)SDKDefine.EAdsType.RewardVideo);
			// Only a change to available is reported; a change to unavailable is logged and
			// ignored.
			if(available && null != define)
			{
				SDK.GetInstance().adsDispatcher.ProcessAdsLoaded(define);
			}
		}
		void RewardedVideoAdStartedEvent()
		{
			SDK.FormatDebug("IronSource.Agent.RewardedVideoAdStartedEvent");
		}
		void RewardedVideoAdEndedEvent()
		{
			SDK.FormatDebug("IronSource.Agent.RewardedVideoAdEndedEvent");

			var define = GetAdsUnitDefine((int)SDKDefine.EAdsType.RewardVideo);
			// The context is left set here, so the rewarded callback can still pass it with the
			// watched report.
			var context = m_RewardVideoPlayContext;
			if(null != define)
			{
				SDK.GetInstance().adsDispatcher.ProcessAdsPlayFinished(define, context, null);
			}
		}
		
		void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
		{
			SDK.FormatDebug("IronSource.Agent.RewardedVideoAdRewardedEvent");
			var define = GetAdsUnitDefine((int)SDKDefine.EAdsType.RewardVideo);
			var context = m_RewardVideoPlayContext;
			if(null != define)
			{
				// The dispatcher receives a watched report, which is separate from the finished
				// report sent when the video ends.
				SDK.GetInstance().adsDispatcher.ProcessAdsWatched(define, context);
			}
		}


		//RewardedVideo error callback
		void RewardedVideoAdShowFailedEvent(IronSourceError error)
		{
			SDK.FormatDebug("IronSource.Agent.RewardedVideoAdShowFailedEvent FAIL {0}", error.getDescription());

			var define = GetAdsUnitDefine((int)SDKDefine.EAdsType.RewardVideo);
			// Cleared after reading, since a failed show ends this play.
			var context = m_RewardVideoPlayContext;
			m_RewardVideoPlayContext = null;
			if(null != define)
			{
				SDK.GetInstance().adsDispatcher.ProcessAdsPlayFinished(define, context, new PluginStructs.SDKError(8, error.getCode(), error.getDescription()));
			}
		}

		//Banner events
		/**
	        * Invoked when an ad has been successfully loaded.
	        * This callback will be called also when an ad is being loaded in the background 
	        * (resulting from a refershInterval).
	        */
		void BannerAdLoadedEvent()
		{
		}
		/** Invoked when the banner has failed to load.
	        * Description contains information about the failure.
	        */
		void BannerAdLoadFailedEvent (IronSourceError error)
		{
		}
		/** Invoked when the end user has clicked on the banner. 
	            * User is about to enter the application.
	            */
		void BannerAdClickedEvent ()
		{
		}
		/** Invoked right before the Banner has been expanded or activate the 
	    * user's     * orientation.
	    */
		void BannerAdScreenPresentedEvent ()
		{
		}
		/** Invoked right after the expanded banner resizes to its original 
	    * size. */
		void BannerAdScreenDismissedEvent ()
		{
		}
		/** Invoked when the user leaves the app after pressing on the banner. */
		void BannerAdLeftApplicationEvent ()
		{
		}
		#endregion

		/// <summary>
		/// Keeps one unit per ad type, using the type number as the list index and padding with
		/// nulls as needed. For example, type 2 on an empty list adds three nulls and then stores
		/// the unit at index 2. A later call with the same type replaces the earlier unit.
		/// </summary>
		public void SetAdsUnitDefine(PluginStructs.AdsUnitDefine define)
		{
			while(m_AdsDefines.Count <= define.type)
			{
				m_AdsDefines.Add(null);
			}

			m_AdsDefines[define.type] = define;
		}
		
		/// <summary>
		/// Returns null when the type is past the end of the list or its slot was never set, which
		/// the callbacks use to skip reporting.
		/// </summary>
		public PluginStructs.AdsUnitDefine GetAdsUnitDefine(int type)
		{
			if(m_AdsDefines.Count > type && null != m_AdsDefines[type])
				return m_AdsDefines[type];
			
			return null;
		}
	}
}
