/*
 * Describes one plugin: its id, type and version, where its code lives, and the service kinds it
 * serves (numbered as ServiceProviderOrder).
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class PluginDefine
    {
        public string pluginId;
        public string pluginType;
        public string pluginVersion;
        public EPluginLocation pluginLocation;
        public int[] allService;

        public PluginDefine()
        {}

        public PluginDefine(string pluginId, string pluginType, EPluginLocation pluginLocation, string pluginVersion)
        {
            this.pluginId = pluginId;
            this.pluginType = pluginType;
            this.pluginLocation = pluginLocation;
            this.pluginVersion = pluginVersion;
        }

        public override string ToString()
        {
            return string.Format("[PluginDefine id:{0} type:{1} version:{2} location:{3} {4}]",
                pluginId, pluginType, pluginVersion, pluginLocation, allService == null ? "services:null" : allService.ToStringEx("services"));
        }
    }
}
