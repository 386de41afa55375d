/*
 * Data for one error report handed to ILogProvider.SendErrorReport, marked Serializable so all its
 * public fields serialize together.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class PARAMErrorReport
    {
        public string logFilePath;
        public string reason;
        public string[] stackTrace;
        public string gameVersion;
        public int urgentLevel;
        public string userId;
        public string userContact;
        public long utcTimeInSeconds;
        public string description;
    }
}
