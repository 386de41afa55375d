/*
 * Asks the ads providers to show one unit for a game place.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class PARAMPlayAds
    {
        public string placement;
        public AdsUnitDefine adsUnit;
    }
}
