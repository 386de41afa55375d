/*
 * Relays ad results from plugins to game handlers: a unit loaded or failed to, a play finished, a
 * unit's availability changed, and a rewarded play was watched to the end. Each event carries the
 * unit and, for plays, the context given to PlayAds. SDK.Initialize creates the instance.
 */
using Drarevex.PluginStructs;

namespace Drarevex
{
    public class AdsEventDispatcher
    {
        public event System.Action<AdsUnitDefine, SDKError> onAdsLoadFinish;
        public event System.Action<AdsUnitDefine, string/*context*/, SDKError> onAdsPlayFinish;
        public event System.Action<AdsUnitDefine, bool> onAdsAvailabilityChanged;
        public event System.Action<AdsUnitDefine, string/*context*/> onAdsWatched;

        public void ProcessAdsLoaded(AdsUnitDefine unit, SDKError error = null)
        {
            // With no handlers attached, the result is dropped.
            if (null != onAdsLoadFinish)
                onAdsLoadFinish(unit, error);
        }

        public void ProcessAdsPlayFinished(AdsUnitDefine unit, string context, SDKError error)
        {
            if (null != onAdsPlayFinish)
                onAdsPlayFinish(unit, context, error);
        }

        public void ProcessAdsAvailabilityChanged(AdsUnitDefine unit, bool available)
        {
            if (null != onAdsAvailabilityChanged)
                onAdsAvailabilityChanged(unit, available);
        }

        public void ProcessAdsWatched(AdsUnitDefine unit, string context)
        {
            if (null != onAdsWatched)
                onAdsWatched(unit, context);
        }
    }
}
