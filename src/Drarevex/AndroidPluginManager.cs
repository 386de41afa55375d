/*
 * Connects the game to a Java-side plugin manager through AndroidJavaObject calls. It keeps a C#
 * record of every plugin and one provider object per service. Configure must run first, because it
 * creates the Java object that Initialize, Dispose and DisposeAll all call into. Initialize asks
 * the Java side for each service's plugin list, decodes it into flat id/type/version records,
 * merges them into the shared plugin map, and then builds providers around Java caller objects.
 * GetServiceProviders reads those provider fields, while Dispose and DisposeAll clear them as
 * plugins are released.
 */
using Drarevex.PluginStructs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Drarevex
{
    /// <summary>
    /// Android 插件管理器
    /// 通过 Configure(string configure) 让 Java 端加载插件配置，
    /// Initialize() 初始化所有插件，并按服务类型创建对应的 provider
    /// </summary>
    public class AndroidPluginManager : IConfigurablePluginManager
    {
        /// <summary>
        /// Each provider field stays null until Initialize builds it, and Dispose sets it back to
        /// null once that provider's own plugin set is empty.
        /// </summary>
        private AndroidOSUtility m_OSUtility;
        private AndroidPayProvider m_Pay;
        private AndroidLoginProvider m_Login;
        private AndroidLogProvider m_Log;
        private AndroidDataStatProvider m_DataStat;
        private AndroidAdsProvider m_Ads;
        private AndroidServiceProvider m_GeneralPlugin;
        /// <summary>
        /// Keyed by plugin id, so a plugin listed under several services is held once, with every
        /// service it appeared under appended to its allService.
        /// </summary>
        private Dictionary<string, PluginDefine> m_AllPlugins = new Dictionary<string, PluginDefine>();
        /// <summary>
        /// Created by Configure and dereferenced by every other public method, so those methods
        /// depend on Configure having run first.
        /// </summary>
        private AndroidJavaObject m_AndroidPluginManager;
        private bool m_IsDisposed = false;

        public void Configure(string configure)
        {
            m_AndroidPluginManager = new AndroidJavaObject("com.veldavik.drarevex.common.PluginManager");
            m_AndroidPluginManager.Call("loadPlugin", configure);
        }
        public string Initialize()
        {
            // initPlugin is sent before any getPluginList query, and the six service lists are
            // then read one after another into the same plugin map.
            m_AndroidPluginManager.Call("initPlugin");

            int index = 0;
            string str = m_AndroidPluginManager.Call<string>("getPluginList", (int)EServiceType.kLogin);
            SDK.FormatDebug("WebGLPluginManager.Init ----> get login plugin data:{0}", str);
            string[] result = Util.DecodeStructString(str);

            // The decoded array holds records of up to three fields, and AddPlugin returns how
            // many it used, which the loop adds to i; index is reassigned before each loop first
            // reads it, so its leftover value from the previous service does not matter.
            for (var i = 0; i < result.Length; i += index)
            {
                index = AddPlugin((int)EServiceType.kLogin, result, i);
            }

            str = m_AndroidPluginManager.Call<string>("getPluginList", (int)EServiceType.kOSUtil);
            SDK.FormatDebug("WebGLPluginManager.Init ----> get os util plugin data:{0}", str);
            result = Util.DecodeStructString(str);

            for (var i = 0; i < result.Length; i += index)
            {
                index = AddPlugin((int)EServiceType.kOSUtil, result, i);
            }

            str = m_AndroidPluginManager.Call<string>("getPluginList", (int)EServiceType.kPay);
            SDK.FormatDebug("WebGLPluginManager.Init ----> get iap plugin data:{0}", str);
            result = Util.DecodeStructString(str);

            for (var i = 0; i < result.Length; i += index)
            {
                index = AddPlugin((int)EServiceType.kPay, result, i);
            }

            str = m_AndroidPluginManager.Call<string>("getPluginList", (int)EServiceType.kLog);
            SDK.FormatDebug("WebGLPluginManager.Init ----> get log plugin data:{0}", str);
            result = Util.DecodeStructString(str);

            for (var i = 0; i < result.Length; i += index)
            {
                index = AddPlugin((int)EServiceType.kLog, result, i);
            }

            str = m_AndroidPluginManager.Call<string>("getPluginList", (int)EServiceType.kDataStat);
            SDK.FormatDebug("WebGLPluginManager.Init ----> get data stat plugin data:{0}", str);
            result = Util.DecodeStructString(str);

            for (var i = 0; i < result.Length; i += index)
            {
                index = AddPlugin((int)EServiceType.kDataStat, result, i);
            }

            str = m_AndroidPluginManager.Call<string>("getPluginList", (int)EServiceType.kAds);
            SDK.FormatDebug("WebGLPluginManager.Init ----> get ads plugin data:{0}", str);
            result = Util.DecodeStructString(str);

            for (var i = 0; i < result.Length; i += index)
            {
                index = AddPlugin((int)EServiceType.kAds, result, i);
            }

            // The general provider gets every registered plugin from all services and is built
            // only when at least one plugin was registered.
            var allPlugins = m_AllPlugins.Values.ToArrayEx();
            if (allPlugins.Length > 0)
            {
                m_GeneralPlugin = new AndroidServiceProvider(m_AndroidPluginManager.Call<AndroidJavaObject>("getGeneralCaller"), allPlugins);
            }

            // Each provider below gets its own Java caller object from a service-specific getter
            // and is left null when the built array is empty; GetServiceProviders hands that null
            // on unchanged.
            allPlugins = m_AllPlugins.Values.Select(pd => pd.allService.CheckContains((int)EServiceType.kPay)).ToArray();
            if (allPlugins.Length > 0)
            {
                m_Pay = new AndroidPayProvider(m_AndroidPluginManager.Call<AndroidJavaObject>("getPayServiceCaller"), allPlugins);
            }

            allPlugins = m_AllPlugins.Values.Select(pd => pd.allService.CheckContains((int)EServiceType.kOSUtil)).ToArray();
            if (allPlugins.Length > 0)
            {
                m_OSUtility = new AndroidOSUtility(m_AndroidPluginManager.Call<AndroidJavaObject>("getOSServiceCaller"), allPlugins);
            }

            allPlugins = m_AllPlugins.Values.Select(pd => pd.allService.CheckContains((int)EServiceType.kLogin)).ToArray();
            if (allPlugins.Length > 0)
            {
                m_Login = new AndroidLoginProvider(m_AndroidPluginManager.Call<AndroidJavaObject>("getLoginServiceCaller"), allPlugins);
            }

            allPlugins = m_AllPlugins.Values.Select(pd => pd.allService.CheckContains((int)EServiceType.kLog)).ToArray();
            if (allPlugins.Length > 0)
            {
                m_Log = new AndroidLogProvider(m_AndroidPluginManager.Call<AndroidJavaObject>("getLogServiceCaller"), allPlugins);
            }

            allPlugins = m_AllPlugins.Values.Select(pd => pd.allService.CheckContains((int)EServiceType.kDataStat)).ToArray();
            if (allPlugins.Length > 0)
            {
                m_DataStat = new AndroidDataStatProvider(m_AndroidPluginManager.Call<AndroidJavaObject>("getDataStatServiceCaller"), allPlugins);
            }

            allPlugins = m_AllPlugins.Values.Select(pd => pd.allService.CheckContains((int)EServiceType.kAds)).ToArray();
            if (allPlugins.Length > 0)
            {
                m_Ads = new AndroidAdsProvider(m_AndroidPluginManager.Call<AndroidJavaObject>("getAdsServiceCaller"), allPlugins);
            }

            // Initialize always returns an empty string, whatever was loaded.
            return string.Empty;
        }

        public IEnumerable<IServiceProvider> GetServiceProviders(int service)
        {
            // The list holds at most one entry: an unknown service number gives an empty list,
            // while a known service whose provider was never built or was released gives a list
            // with a single null.
            List<IServiceProvider> results = new List<IServiceProvider>();

            switch (service)
            {
                case (int)EServiceType.kAds:
                    results.Add(m_Ads);
                    break;
                case (int)EServiceType.kDataStat:
                    results.Add(m_DataStat);
                    break;
                case (int)EServiceType.kLog:
                    results.Add(m_Log);
                    break;
                case (int)EServiceType.kOSUtil:
                    results.Add(m_OSUtility);
                    break;
                case (int)EServiceType.kPay:
                    results.Add(m_Pay);
                    break;
                case (int)EServiceType.kLogin:
                    results.Add(m_Login);
                    break;
                case (int)EServiceType.kGeneral:
                    results.Add(m_GeneralPlugin);
                    break;
            }

            return results;
        }

        public void Dispose(string pluginId)
        {
            // The Java side is told first, then the id leaves the shared map; removing an id that
            // is not present leaves the map unchanged.
            m_AndroidPluginManager.Call("disposePlugin", pluginId);
            m_AllPlugins.Remove(pluginId);

            // Every provider is asked to drop the id, even ones that never held it; asking
            // GetAllPlugin's enumerator for a first element tests emptiness without copying the
            // set, and an empty provider is nulled so later lookups see it as gone.
            if (m_Pay != null)
            {
                m_Pay.DisposePlugin(pluginId);
                if (!m_Pay.GetAllPlugin().GetEnumerator().MoveNext())
                {
                    m_Pay = null;
                }
            }
            if (m_OSUtility != null)
            {
                m_OSUtility.DisposePlugin(pluginId);
                if (!m_OSUtility.GetAllPlugin().GetEnumerator().MoveNext())
                {
                    m_OSUtility = null;
                }
            }
            if (m_Login != null)
            {
                m_Login.DisposePlugin(pluginId);
                if (!m_Login.GetAllPlugin().GetEnumerator().MoveNext())
                {
                    m_Login = null;
                }
            }
            if (m_Log != null)
            {
                m_Log.DisposePlugin(pluginId);
                if (!m_Log.GetAllPlugin().GetEnumerator().MoveNext())
                {
                    m_Log = null;
                }
            }
            if (m_DataStat != null)
            {
                m_DataStat.DisposePlugin(pluginId);
                if (!m_DataStat.GetAllPlugin().GetEnumerator().MoveNext())
                {
                    m_DataStat = null;
                }
            }
            if (m_Ads != null)
            {
                m_Ads.DisposePlugin(pluginId);
                if (!m_Ads.GetAllPlugin().GetEnumerator().MoveNext())
                {
                    m_Ads = null;
                }
            }
            if (m_GeneralPlugin != null)
            {
                m_GeneralPlugin.DisposePlugin(pluginId);
                if (!m_GeneralPlugin.GetAllPlugin().GetEnumerator().MoveNext())
                {
                    m_GeneralPlugin = null;
                }
            }
        }

        public void DisposeAll()
        {
            m_IsDisposed = true;

            // Keys are copied into an array first because Dispose removes entries from
            // m_AllPlugins, and changing a Dictionary while enumerating its keys would throw.
            string[] all = m_AllPlugins.Keys.ToArrayEx();
            if (all != null)
            {
                for (int i = 0; i < all.Length; ++i)
                {
                    this.Dispose(all[i]);
                }
            }

            // After the per-plugin releases, the Java manager gets one more disposePlugin call,
            // and the map and every provider field are cleared whether or not the loop already
            // emptied them.
            m_AndroidPluginManager.Call("disposePlugin", string.Empty);
            m_AllPlugins.Clear();
            m_Pay = null;
            m_OSUtility = null;
            m_Login = null;
            m_Log = null;
            m_DataStat = null;
            m_Ads = null;
            m_GeneralPlugin = null;
        }

        /// <summary>
        /// Reads one record starting at index: field 0 is the plugin id, which is looked up or
        /// created and gets the service type appended, field 1 is the plugin type and field 2 the
        /// version. It returns how many fields it consumed, 1 to 3, so the caller's loop always
        /// advances. For example, with ["p1","t1","v1","p2","t2"], the call at 0 uses three fields;
        /// the call at 3 sets p2's type to t2, finds no version, leaves p2's version as it was and
        /// returns 2, and the loop ends at 5.
        /// </summary>
        private int AddPlugin(int type, string[] str, int index)
        {
            int i = 0;
            PluginDefine pluginDefine = null;
            if (str.Length > i + index)
            {
                var result = str[i + index];
                pluginDefine = GetOrCreatePluginDefine(result);
                // Nothing checks for duplicates, so a plugin reported twice under the same service
                // gets that type twice in allService.
                pluginDefine.allService = pluginDefine.allService.Append(type);
                ++i;
            }
            if (str.Length > i + index)
            {
                var result = str[i + index];
                // Type and version are overwritten by whichever service list names the plugin
                // last, in the order Initialize queries them.
                pluginDefine.pluginType = result;
                ++i;
            }
            if (str.Length > i + index)
            {
                var result = str[i + index];
                pluginDefine.pluginVersion = result;
                ++i;
            }
            SDK.FormatDebug("WebGLPluginManager.AddPlugin ----> add {3} type PluginDefine pluginId:{0}, pluginType:{1}, pluginVersion:{2}", pluginDefine.pluginId, pluginDefine.pluginType, pluginDefine.pluginVersion, type);
            return i;
        }

        /// <summary>
        /// Returns the existing record for an id. Otherwise it creates one with the id, empty
        /// placeholder strings and the JavascriptCode location, and stores it in m_AllPlugins so
        /// later service lists extend the same object.
        /// </summary>
        private PluginDefine GetOrCreatePluginDefine(string pluginId)
        {
            PluginDefine pluginDefine = null;
            if (!m_AllPlugins.TryGetValue(pluginId, out pluginDefine))
            {
                pluginDefine = new PluginDefine(pluginId, string.Empty, EPluginLocation.JavascriptCode, string.Empty);
                m_AllPlugins.Add(pluginId, pluginDefine);
            }
            return pluginDefine;
        }
    }
}
