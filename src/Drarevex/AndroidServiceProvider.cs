/*
 * A service of the native plugins, reached through the Java caller object that the native plugin
 * manager hands out for it. It stands for the plugins it was built with; DisposePlugin only drops
 * one from that list, because the manager has already released it on the Java side. The typed
 * Android providers derive from it and send their calls to the same caller; their asynchronous
 * results come back through MBPluginMessageListener.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;
using UnityEngine;

namespace Drarevex
{
    public class AndroidServiceProvider : IServiceProvider
    {
        protected AndroidJavaObject m_Caller;
        private List<PluginDefine> m_Plugins;

        public AndroidServiceProvider(AndroidJavaObject caller, PluginDefine[] plugins)
        {
            m_Caller = caller;
            m_Plugins = new List<PluginDefine>(plugins);
        }

        public PluginFilter PluginFilter { get; set; }

        public IEnumerable<PluginDefine> GetAllPlugin()
        {
            return m_Plugins;
        }

        public IEnumerable<PluginDefine> GetAllPluginFilted(PluginFilter filter)
        {
            return m_Plugins.Select(pd => filter == null || filter.PassFilter(pd.pluginId));
        }

        public bool CanPassFilter(PluginFilter filter)
        {
            return GetAllPluginFilted(filter).GetEnumerator().MoveNext();
        }

        public void DisposePlugin(string pluginId)
        {
            m_Plugins.RemoveAll(pd => pd.pluginId == pluginId);
        }

        public bool HasFunction(string functionId)
        {
            return m_Caller.Call<bool>("hasFunction", functionId);
        }

        public RETFunctionCallResult CallFunction(string functionId, object parameter)
        {
            string result = m_Caller.Call<string>("callFunction", functionId, JsonUtility.ToJson(parameter));
            return string.IsNullOrEmpty(result) ? null : JsonUtility.FromJson<RETFunctionCallResult>(result);
        }

        protected bool HasPlugin(string pluginId)
        {
            return m_Plugins.Exists(pd => pd.pluginId == pluginId);
        }

        protected static T Decode<T>(string json) where T : class
        {
            return string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<T>(json);
        }
    }
}
