/*
 * Native log service: hands a log file path, or an error report as JSON, to the Java caller.
 */
using Drarevex.PluginStructs;
using UnityEngine;

namespace Drarevex
{
    public class AndroidLogProvider : AndroidServiceProvider, ILogProvider
    {
        public AndroidLogProvider(AndroidJavaObject caller, PluginDefine[] plugins) : base(caller, plugins)
        {}

        public void SendLog(string logFilePath)
        {
            m_Caller.Call("sendLog", logFilePath);
        }

        public void SendErrorReport(PARAMErrorReport report)
        {
            m_Caller.Call("sendErrorReport", JsonUtility.ToJson(report));
        }
    }
}
