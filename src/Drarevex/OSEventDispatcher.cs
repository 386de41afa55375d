/*
 * Relays network-status changes and GDPR results from plugins to game handlers, each tagged with
 * the reporting plugin's id. SDK.Initialize creates the instance.
 */
using Drarevex.PluginStructs;

namespace Drarevex
{
    public class OSEventDispatcher
    {
        public event System.Action<string, int> onNetworkStatusChange;
        public event System.Action<string, int> onGDPR;

        public void ProcessNetworkStatusChange(string pluginId, int newStatus)
        {
            // With no handlers attached, the call does nothing.
            if (null != onNetworkStatusChange)
                onNetworkStatusChange(pluginId, newStatus);
        }

        public void ProcessGDPR(string pluginId, int ret)
        {
            if (null != onGDPR)
                onGDPR(pluginId, ret);
        }
    }
}
