/*
 * A plugin manager that reads the package setting before Initialize.
 */
namespace Drarevex
{
    public interface IConfigurablePluginManager : IPluginManager
    {
        void Configure(string configure);
    }
}
