// Stands in for the ironSource mediation SDK: IronSource.Agent, IronSourceAdUnits, IronSourceEvents (static events),
// IronSourceError and IronSourcePlacement. Same rule as the other ads stand-in: an ad is available only when the
// environment variable GAME_ADS_FILL is "1" (rewarded video loads by itself after init and after each show);
// otherwise loads fail and shows report a show failure. Events arrive on a later frame.
using System;
using PluginStandIns;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
}

public class IronSourceError
{
    readonly int code;
    readonly string description;
    public IronSourceError(int code, string description) { this.code = code; this.description = description; }
    public int getCode() { return code; }
    public string getDescription() { return description; }
}

public class IronSourcePlacement
{
    public string PlacementName { get; private set; }
    public string RewardName { get; private set; }
    public int RewardAmount { get; private set; }
    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount) { PlacementName = placementName; RewardName = rewardName; RewardAmount = rewardAmount; }
}

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    /// <summary>
    /// The app key is ignored here, while the ironSource SDK uses it to start the account; only the
    /// rewarded-video unit begins loading on init.
    /// </summary>
    public void init(string appKey, params string[] adUnits)
    {
        if (Array.IndexOf(adUnits, IronSourceAdUnits.REWARDED_VIDEO) >= 0) IronSourceEvents.LoadRewardedVideo();
    }

    public bool isInterstitialReady() { return IronSourceEvents.interstitialReady; }
    public bool isRewardedVideoAvailable() { return IronSourceEvents.rewardedVideoAvailable; }
    public void loadInterstitial() { IronSourceEvents.LoadInterstitial(); }
    /// <summary>
    /// The placement name is ignored here, whereas the ironSource SDK shows the ad set up for that
    /// placement.
    /// </summary>
    public void showInterstitial(string placementName) { IronSourceEvents.ShowInterstitial(); }
    public void showRewardedVideo(string placementName) { IronSourceEvents.ShowRewardedVideo(placementName); }
}

public class IronSourceEvents : MonoBehaviour
{
    public static event Action onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent,
        onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;
    public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onBannerAdLoadedEvent, onBannerAdClickedEvent, onBannerAdScreenPresentedEvent,
        onBannerAdScreenDismissedEvent, onBannerAdLeftApplicationEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;

    internal static bool interstitialReady, rewardedVideoAvailable;

    static bool Fill { get { return Environment.GetEnvironmentVariable("GAME_ADS_FILL") == "1"; } }
    static IronSourceError NoFill { get { return new IronSourceError(509, "No ads to show"); } }

    internal static void LoadInterstitial()
    {
        bool fill = Fill;
        PluginExecutor.Later(() =>
        {
            interstitialReady = fill;
            if (fill) onInterstitialAdReadyEvent?.Invoke();
            else onInterstitialAdLoadFailedEvent?.Invoke(NoFill);
        });
    }

    internal static void ShowInterstitial()
    {
        if (!interstitialReady) { PluginExecutor.Later(() => onInterstitialAdShowFailedEvent?.Invoke(NoFill)); return; }
        interstitialReady = false;
        PluginExecutor.Later(() =>
        {
            onInterstitialAdOpenedEvent?.Invoke();
            onInterstitialAdShowSucceededEvent?.Invoke();
            onInterstitialAdClosedEvent?.Invoke();
        });
    }

    internal static void LoadRewardedVideo()
    {
        bool fill = Fill;
        PluginExecutor.Later(() => SetRewardedVideoAvailable(fill));
    }

    static void SetRewardedVideoAvailable(bool available)
    {
        if (available == rewardedVideoAvailable) return;
        rewardedVideoAvailable = available;
        onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    }

    internal static void ShowRewardedVideo(string placementName)
    {
        if (!rewardedVideoAvailable) { PluginExecutor.Later(() => onRewardedVideoAdShowFailedEvent?.Invoke(NoFill)); return; }
        PluginExecutor.Later(() =>
        {
            SetRewardedVideoAvailable(false);
            onRewardedVideoAdOpenedEvent?.Invoke();
            onRewardedVideoAdStartedEvent?.Invoke();
            onRewardedVideoAdEndedEvent?.Invoke();
            // The reward is fixed at one "Virtual Item" for any placement, while the ironSource
            // SDK reports the reward configured for the placement.
            onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement(placementName, "Virtual Item", 1));
            onRewardedVideoAdClosedEvent?.Invoke();
            LoadRewardedVideo();
        });
    }
}
