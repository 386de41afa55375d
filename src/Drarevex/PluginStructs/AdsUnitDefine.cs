/*
 * One ad unit of one plugin. type is 1 for interstitial, 2 for rewarded video and 3 for banner
 * (SDKDefine.EAdsType). GetKey joins plugin id and unit id, so equal unit ids of two plugins stay
 * apart.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class AdsUnitDefine
    {
        public string unitId;
        public string pluginId;
        public int type;

        public string GetKey()
        {
            return string.Format("{0}:{1}", pluginId, unitId);
        }

        public override string ToString()
        {
            return string.Format("[AdsUnitDefine id:{0} pluginId:{1} type:{2}]", unitId, pluginId, type);
        }
    }
}
