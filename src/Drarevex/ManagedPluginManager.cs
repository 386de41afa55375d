/*
 * Loads the plugins written in C#. Configure reads the "plugins" list of the package setting; an
 * entry whose "className" names an IManagedPlugin class of namespace Drarevex is created and
 * configured with its own entry, and other entries are left to the native manager. Initialize
 * initializes them in setting order; a plugin that fails is disposed, dropped and named in the
 * returned error. GetServiceProviders gives, for a service kind, the services whose plugins list
 * that kind under "services", and every service for the general kind.
 */
using System;
using System.Collections.Generic;

namespace Drarevex
{
    using Drarevex.PluginStructs;

    public class ManagedPluginManager : IConfigurablePluginManager
    {
        /// <summary>
        /// Plugins in the order their entries appear. Configure appends without clearing,
        /// Initialize removes the plugins that fail, and Dispose removes them by plugin id.
        /// </summary>
        private List<IManagedPlugin> m_AllPlugins = new List<IManagedPlugin>();

        public ManagedPluginManager()
        {}

        public void Configure(string configure)
        {
            // A null setting is read as empty text, and anything that does not decode to a JSON
            // object leaves setting null, so the method ends at the warning below with no plugin
            // added.
            Dictionary<string, object> setting = MiniJSON.Json.Deserialize(configure ?? string.Empty) as Dictionary<string, object>;
            List<object> allPluginConfig = null == setting ? null : setting.GetDefault("plugins", null) as List<object>;
            if (null == allPluginConfig)
            {
                SDK.FormatWarning("ManagedPluginManager.Configure ----> no plugin list in configure:{0}", configure);
                return;
            }

            for (int index = 0; index < allPluginConfig.Count; ++index)
            {
                // Entries that are not JSON objects are skipped.
                Dictionary<string, object> config = allPluginConfig[index] as Dictionary<string, object>;
                if (null == config)
                    continue;
                string className = Convert.ToString(config.GetDefault("className", string.Empty));
                // The class name is joined to the interface's namespace, so className FooPlugin is
                // looked up as Drarevex.FooPlugin; without an assembly name, Type.GetType searches
                // only the calling assembly and mscorlib, and a name it cannot find yields null.
                Type pluginType = Type.GetType(typeof(IManagedPlugin).Namespace + "." + className);
                if (null == pluginType || !typeof(IManagedPlugin).IsAssignableFrom(pluginType))
                    continue;

                // Activator.CreateInstance needs a public parameterless constructor; if it throws,
                // the exception leaves Configure and later entries are not read.
                IManagedPlugin plugin = (IManagedPlugin)Activator.CreateInstance(pluginType);
                // The plugin receives its whole entry, className included, before it is kept.
                plugin.Configure(config);
                m_AllPlugins.Add(plugin);
                SDK.FormatDebug("ManagedPluginManager.Configure ----> configured {0}", className);
            }
        }

        public string Initialize()
        {
            string error = string.Empty;
            for (int index = 0; index < m_AllPlugins.Count; ++index)
            {
                try
                {
                    m_AllPlugins[index].Initialize();
                }
                catch (Exception e)
                {
                    // Each failure adds one clause, so two failures give two "Name failed to
                    // initialize: message; " parts, and no failure leaves the empty string.
                    error += string.Format("{0} failed to initialize: {1}; ", m_AllPlugins[index].GetType().Name, e.Message);
                    m_AllPlugins[index].Dispose();
                    m_AllPlugins.RemoveAt(index);
                    // Stepping back keeps the plugin that slid into this slot from being skipped:
                    // with A, B, C and B failing at index 1, index returns to 0 and the loop goes
                    // on with C at 1.
                    --index;
                }
            }
            return error;
        }

        /// <summary>
        /// Returns a new list, empty rather than null when nothing matches; a plugin whose
        /// GetAllServices gives null adds nothing.
        /// </summary>
        public IEnumerable<IServiceProvider> GetServiceProviders(int service)
        {
            List<IServiceProvider> results = new List<IServiceProvider>();
            for (int index = 0; index < m_AllPlugins.Count; ++index)
            {
                List<IServiceProvider> allServices = m_AllPlugins[index].GetAllServices();
                if (null == allServices)
                    continue;
                for (int i = 0; i < allServices.Count; ++i)
                {
                    // Kind 0 takes every service. Any other kind, say 4 for ads, takes a service
                    // only when one of its plugins lists 4 in allService.
                    if (service == (int)ServiceProviderOrder.GeneralService || Serves(allServices[i], service))
                        results.Add(allServices[i]);
                }
            }
            return results;
        }

        public void Dispose(string pluginId)
        {
            // Walking from the end lets RemoveAt run without shifting entries not yet visited;
            // every plugin with a service for that id is removed, and an unknown id changes
            // nothing.
            for (int index = m_AllPlugins.Count - 1; index >= 0; --index)
            {
                if (IsPlugin(m_AllPlugins[index], pluginId))
                {
                    m_AllPlugins[index].Dispose();
                    m_AllPlugins.RemoveAt(index);
                }
            }
        }

        private static bool Serves(IServiceProvider provider, int service)
        {
            IEnumerable<PluginDefine> plugins = provider.GetAllPlugin();
            if (null != plugins)
            {
                foreach (PluginDefine plugin in plugins)
                {
                    if (plugin.allService.CheckContains(service))
                        return true;
                }
            }
            return false;
        }

        private static bool IsPlugin(IManagedPlugin plugin, string pluginId)
        {
            List<IServiceProvider> allServices = plugin.GetAllServices();
            if (null != allServices)
            {
                for (int index = 0; index < allServices.Count; ++index)
                {
                    IEnumerable<PluginDefine> plugins = allServices[index].GetAllPlugin();
                    if (null != plugins)
                    {
                        foreach (PluginDefine define in plugins)
                        {
                            // Plain string equality, so ids that differ only in case do not match.
                            if (define.pluginId == pluginId)
                                return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
