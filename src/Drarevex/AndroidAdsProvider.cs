/*
 * Native ads service. Like the managed ad plugins it acts only on units of its own plugins, and
 * PlayAds returns false for any other unit. Units and requests go to the Java caller as JSON; load,
 * play, availability and reward results come back as Ads* messages.
 */
using Drarevex.PluginStructs;
using UnityEngine;

namespace Drarevex
{
    public class AndroidAdsProvider : AndroidServiceProvider, IAdsProvider
    {
        public AndroidAdsProvider(AndroidJavaObject caller, PluginDefine[] plugins) : base(caller, plugins)
        {}

        public void PreloadAds(PARAMPreloadAds preloadParam)
        {
            if (HasPlugin(preloadParam.adsUnit.pluginId))
                m_Caller.Call("preloadAds", JsonUtility.ToJson(preloadParam));
        }

        public bool PlayAds(PARAMPlayAds param, string context)
        {
            if (!HasPlugin(param.adsUnit.pluginId))
                return false;
            m_Caller.Call("playAds", JsonUtility.ToJson(param), context);
            return true;
        }

        public bool IsAdsReady(AdsUnitDefine adsUnit)
        {
            return HasPlugin(adsUnit.pluginId) && m_Caller.Call<bool>("isAdsReady", JsonUtility.ToJson(adsUnit));
        }
    }
}
