/*
 * Holds the service providers of one kind in the order they were added and stands for all of
 * them. The typed groups derive from it and walk the members with IterateWithFilter, which yields
 * each member of the asked type that passes the filter. DisposePlugin drops a member once it
 * stands for no other plugin.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;

namespace Drarevex
{
    public class GroupServiceProvider : IServiceProvider
    {
        private List<IServiceProvider> m_AllServices = new List<IServiceProvider>();

        public PluginFilter PluginFilter { get; set; }

        public void AddService(IServiceProvider service)
        {
            // SDK passes null for a provider of another kind, which has nothing to add.
            if (null != service)
                m_AllServices.Add(service);
        }

        protected IEnumerator<T> IterateWithFilter<T>(PluginFilter filter) where T : class
        {
            // A copy, so a member that adds or drops services while called does not break the walk.
            IServiceProvider[] allServices = m_AllServices.ToArray();
            for (int index = 0; index < allServices.Length; ++index)
            {
                T service = allServices[index] as T;
                if (null != service && allServices[index].CanPassFilter(filter))
                    yield return service;
            }
        }

        public IEnumerable<PluginDefine> GetAllPlugin()
        {
            List<PluginDefine> allPlugins = new List<PluginDefine>();
            for (int index = 0; index < m_AllServices.Count; ++index)
            {
                IEnumerable<PluginDefine> plugins = m_AllServices[index].GetAllPlugin();
                if (null != plugins)
                    allPlugins.AddRange(plugins);
            }
            return allPlugins;
        }

        public IEnumerable<PluginDefine> GetAllPluginFilted(PluginFilter filter)
        {
            List<PluginDefine> allPlugins = new List<PluginDefine>();
            for (int index = 0; index < m_AllServices.Count; ++index)
            {
                IEnumerable<PluginDefine> plugins = m_AllServices[index].GetAllPluginFilted(filter);
                if (null != plugins)
                    allPlugins.AddRange(plugins);
            }
            return allPlugins;
        }

        public bool CanPassFilter(PluginFilter filter)
        {
            for (int index = 0; index < m_AllServices.Count; ++index)
            {
                if (m_AllServices[index].CanPassFilter(filter))
                    return true;
            }
            return false;
        }

        public void DisposePlugin(string pluginId)
        {
            for (int index = m_AllServices.Count - 1; index >= 0; --index)
            {
                IServiceProvider service = m_AllServices[index];
                service.DisposePlugin(pluginId);
                if (!ServesOtherPlugin(service, pluginId))
                    m_AllServices.RemoveAt(index);
            }
        }

        public bool HasFunction(string functionId)
        {
            for (int index = 0; index < m_AllServices.Count; ++index)
            {
                if (m_AllServices[index].HasFunction(functionId))
                    return true;
            }
            return false;
        }

        public RETFunctionCallResult CallFunction(string functionId, object parameter)
        {
            // The first member that knows the function answers.
            for (int index = 0; index < m_AllServices.Count; ++index)
            {
                if (m_AllServices[index].HasFunction(functionId))
                    return m_AllServices[index].CallFunction(functionId, parameter);
            }
            return null;
        }

        public override string ToString()
        {
            return string.Format("[{0} services:{1} {2}]", GetType().Name, m_AllServices.Count, GetAllPlugin().ToStringEx("plugins"));
        }

        private static bool ServesOtherPlugin(IServiceProvider service, string pluginId)
        {
            IEnumerable<PluginDefine> plugins = service.GetAllPlugin();
            if (null != plugins)
            {
                foreach (PluginDefine plugin in plugins)
                {
                    if (plugin.pluginId != pluginId)
                        return true;
                }
            }
            return false;
        }
    }
}
