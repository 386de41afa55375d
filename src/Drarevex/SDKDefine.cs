/*
 * Ad types, as numbered in AdsUnitDefine.type.
 */
namespace Drarevex
{
    public static class SDKDefine
    {
        public enum EAdsType
        {
            Interstitial = 1,
            RewardVideo = 2,
            Banner = 3
        }
    }
}
