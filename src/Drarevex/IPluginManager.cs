/*
 * Loads a family of plugins. Initialize returns an empty string, or an error text; GetServiceProviders
 * takes a ServiceProviderOrder number and returns null when the manager has none of that kind.
 */
using System.Collections.Generic;

namespace Drarevex
{
    public interface IPluginManager
    {
        string Initialize();
        IEnumerable<IServiceProvider> GetServiceProviders(int service);
        void Dispose(string pluginId);
    }
}
