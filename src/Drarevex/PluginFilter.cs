/*
 * Lets a group reach only the plugins whose ids it names.
 */
using System.Collections.Generic;

namespace Drarevex
{
    public class PluginFilter
    {
        private List<string> m_PluginIds;

        public PluginFilter(params string[] pluginIds)
        {
            m_PluginIds = new List<string>(pluginIds);
        }

        public bool PassFilter(string pluginId)
        {
            return m_PluginIds.Contains(pluginId);
        }
    }
}
