/*
 * Sends log uploads and error reports to every ILogProvider that IterateWithFilter yields under
 * PluginFilter, so one call reaches all such plugins. Nothing is returned or collected.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;

namespace Drarevex
{
    public class GroupLogProvider : GroupServiceProvider, ILogProvider
    {
        public void SendLog(string logFilePath)
        {
            IEnumerator<ILogProvider> enumerator = IterateWithFilter<ILogProvider>(PluginFilter);
            while(enumerator.MoveNext())
            {
                enumerator.Current.SendLog(logFilePath);
            }
        }

        public void SendErrorReport(PARAMErrorReport report)
        {
            IEnumerator<ILogProvider> enumerator = IterateWithFilter<ILogProvider>(PluginFilter);
            while(enumerator.MoveNext())
            {
                // The same report object is handed to each provider in turn.
                enumerator.Current.SendErrorReport(report);
            }
        }
    }
}
