/*
 * Device and operating-system service: device facts, local notifications and the GDPR dialog,
 * whose answer comes through SDK.osDispatcher.
 */
using Drarevex.PluginStructs;

namespace Drarevex
{
    public interface IOSUtility : IServiceProvider
    {
        string GetOSVersion();
        string GetDeviceModel();
        string GetDeviceID();
        string GetLastLogPath();
        long GetTotalRAMInBytes();
        string GetBundleVersion();
        string GetBuildVersion();
        RETLocaleInfo GetLocale();
        int GetNetworkStatus();
        string GetUnprocessedURLRequest();
        void ScheduleLocalNotifications(PARAMNotificationList notifications);
        void ClearLocalNotifications();
        bool IsAppInstalled(string identifer);
        void ShowGDPR(string title, string message, string linkTitle, string linkUrl, string agreeTitle, string cancelTitle);
    }
}
