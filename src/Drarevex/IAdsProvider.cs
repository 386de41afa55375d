/*
 * Ads service. A provider acts only on units of its own plugins; PlayAds returns false for a unit
 * it does not own. Results come through SDK.adsDispatcher.
 */
using Drarevex.PluginStructs;

namespace Drarevex
{
    public interface IAdsProvider : IServiceProvider
    {
        void PreloadAds(PARAMPreloadAds preloadParam);
        bool PlayAds(PARAMPlayAds param, string context);
        bool IsAdsReady(AdsUnitDefine adsUnit);
    }
}
