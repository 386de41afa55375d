/*
 * A service object of one or more plugins: the plugins it stands for, filtering by plugin id,
 * dropping a plugin, and calls by function id for what the typed services do not cover.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;

namespace Drarevex
{
    public interface IServiceProvider
    {
        IEnumerable<PluginDefine> GetAllPlugin();
        IEnumerable<PluginDefine> GetAllPluginFilted(PluginFilter filter);
        bool CanPassFilter(PluginFilter filter);
        PluginFilter PluginFilter { get; set; }
        void DisposePlugin(string pluginId);
        bool HasFunction(string functionId);
        RETFunctionCallResult CallFunction(string functionId, object parameter);
    }
}
