/*
 * Log service: uploads a log file or sends an error report.
 */
using Drarevex.PluginStructs;

namespace Drarevex
{
    public interface ILogProvider : IServiceProvider
    {
        void SendLog(string logFilePath);
        void SendErrorReport(PARAMErrorReport report);
    }
}
