/*
 * Decides for AdsManager which units to preload and when, and which ready unit plays at a place.
 * Units are named by AdsUnitDefine.GetKey.
 */
using Drarevex.PluginStructs;

namespace Drarevex
{
    public interface IAdsStrategy
    {
        void MergeConfigure(string jsonConfig, AdsStrategyConfigConflictPolicy conflictPolicy);
        void Clear();
        void Update(float dt);
        void OnCacheFail(string unitKey);
        void OnAvailabilityChanged(string unitKey, bool a);
        void OnCacheSuccess(string unitKey);
        void OnPlayAds(string unitKey);
        AdsUnitDefine GetAdsForPlay(int type, string place, AdsManager manager);
    }
}
