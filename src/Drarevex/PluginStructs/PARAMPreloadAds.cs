/*
 * Asks the ads providers to load one unit. EAdsType names the values of AdsUnitDefine.type.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class PARAMPreloadAds
    {
        public static class EAdsType
        {
            public const int Interstitial = (int)SDKDefine.EAdsType.Interstitial;
            public const int RewardVideo = (int)SDKDefine.EAdsType.RewardVideo;
            public const int Banner = (int)SDKDefine.EAdsType.Banner;
        }

        public AdsUnitDefine adsUnit;
    }
}
