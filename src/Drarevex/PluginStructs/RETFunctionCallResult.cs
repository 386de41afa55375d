/*
 * Pairs a plugin id with the string result of a call that plugin handled.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class RETFunctionCallResult
    {
        public string pluginId;
        public string result;
    }
}
