/*
 * Routes ad requests to the IAdsProvider plugins that IterateWithFilter yields under PluginFilter.
 * Each provider acts only on its own units, so preloads go to every provider, a play goes to
 * providers in turn until one takes it, and a unit is ready when any provider says so.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;

namespace Drarevex
{
    public class GroupAdsProvider : GroupServiceProvider, IAdsProvider
    {
        public void PreloadAds(PARAMPreloadAds preloadParam)
        {
            IEnumerator<IAdsProvider> enumerator = IterateWithFilter<IAdsProvider>(PluginFilter);
            while (enumerator.MoveNext())
            {
                enumerator.Current.PreloadAds(preloadParam);
            }
        }

        public bool PlayAds(PARAMPlayAds param, string context)
        {
            IEnumerator<IAdsProvider> enumerator = IterateWithFilter<IAdsProvider>(PluginFilter);
            while (enumerator.MoveNext())
            {
                // The first provider that owns the unit plays it; the rest are not asked, so the
                // ad shows once.
                if (enumerator.Current.PlayAds(param, context))
                    return true;
            }
            return false;
        }

        public bool IsAdsReady(AdsUnitDefine adsUnit)
        {
            IEnumerator<IAdsProvider> enumerator = IterateWithFilter<IAdsProvider>(PluginFilter);
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.IsAdsReady(adsUnit))
                    return true;
            }
            return false;
        }
    }
}
