// Stands in for the Google Mobile Ads SDK (GoogleMobileAds.Api): BannerView, InterstitialAd, RewardBasedVideoAd,
// AdRequest, AdSize, AdPosition and Reward. AdFailedToLoadEventArgs is the project's own class (src/), which this
// assembly cannot see: OnAdFailedToLoad is typed on EventArgs and carries an instance of that class made by name.
// An ad loads only when the environment variable GAME_ADS_FILL is "1", else it fails with "No fill"; a loaded ad
// shows at once and closes (a rewarded one reports its reward first). Events arrive on a later frame.
using System;
using System.Linq;
using PluginStandIns;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public abstract class AdStandIn
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<EventArgs> OnAdFailedToLoad;
        bool loaded;

        protected void Load()
        {
            bool fill = Environment.GetEnvironmentVariable("GAME_ADS_FILL") == "1";
            PluginExecutor.Later(() =>
            {
                loaded = fill;
                if (fill) OnAdLoaded?.Invoke(this, EventArgs.Empty);
                else OnAdFailedToLoad?.Invoke(this, FailedToLoad("No fill"));
            });
        }

        protected void Play(Action rewarded)
        {
            if (!loaded) return;
            loaded = false;
            PluginExecutor.Later(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                rewarded?.Invoke();
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        static EventArgs FailedToLoad(string message)
        {
            Type t = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(AdStandIn).Assembly).Assemblies.Select(a => a.GetType("GoogleMobileAds.Api.AdFailedToLoadEventArgs")).FirstOrDefault(x => x != null);
            if (t == null) return EventArgs.Empty;
            var args = (EventArgs)Activator.CreateInstance(t);
            t.GetProperty("Message").SetValue(args, message);
            return args;
        }
    }

    public class BannerView : AdStandIn
    {
        public bool Shown { get; private set; }
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public void LoadAd(AdRequest request) { Load(); }
        public void Show() { Shown = IsLoaded(); }
        public void Destroy() { Shown = false; }
    }

    public class InterstitialAd : AdStandIn
    {
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { Load(); }
        public void Show() { Play(null); }
        public void Destroy() { }
    }

    public class RewardBasedVideoAd : AdStandIn
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;
        public void LoadAd(AdRequest request, string adUnitId) { Load(); }
        public void Show() { Play(() => OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 })); }
    }
}
