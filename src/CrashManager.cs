/*
 * Forwards logged exceptions to the SDK log service as error reports, only while exceptionLogging
 * is on and a log service exists. userId is stamped on each report.
 */
using UnityEngine;
using Drarevex;
using Drarevex.PluginStructs;

// Sends the exceptions that the engine logs to the SDK's log service as error reports.
public class CrashManager : Singleton<CrashManager>
{
    public bool exceptionLogging = false;

    public string userId = string.Empty;

    public void Subscribe()
    {
        // Removing first keeps repeated Subscribe calls from adding the handler twice.
        Application.logMessageReceived -= OnLogMessage;
        Application.logMessageReceived += OnLogMessage;
    }

    public void Unsubscribe()
    {
        Application.logMessageReceived -= OnLogMessage;
    }

    private void OnLogMessage(string condition, string stackTrace, LogType type)
    {
        if (!exceptionLogging || type != LogType.Exception || SDK.GetInstance().logService == null)
        {
            return;
        }
        PARAMErrorReport report = new PARAMErrorReport();
        report.reason = condition;
        // Splits the trace into lines; a null or empty trace gives an empty array.
        report.stackTrace = string.IsNullOrEmpty(stackTrace) ? new string[0] : stackTrace.Split('\n');
        report.gameVersion = DeviceHelper.GetAppVersion();
        report.userId = userId;
        report.utcTimeInSeconds = Utils.TotalSeconds();
        SDK.GetInstance().logService.SendErrorReport(report);
    }
}
