/*
 * A plugin written in C#: configured from its entry in the package setting, then initialized; it
 * serves the services GetAllServices returns, and none after Dispose.
 */
using System.Collections.Generic;

namespace Drarevex
{
    public interface IManagedPlugin
    {
        void Configure(Dictionary<string, object> config);
        void Initialize();
        List<IServiceProvider> GetAllServices();
        void Dispose();
    }
}
