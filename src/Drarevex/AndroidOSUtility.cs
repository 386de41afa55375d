/*
 * Native device and operating-system service. Getters answer at once from the Java caller, the
 * locale as JSON; notifications go as JSON, and the GDPR answer comes back as a GDPR message.
 */
using Drarevex.PluginStructs;
using UnityEngine;

namespace Drarevex
{
    /// <summary>
    /// Each getter makes a blocking call into Java every time it is used, and nothing is cached.
    /// </summary>
    public class AndroidOSUtility : AndroidServiceProvider, IOSUtility
    {
        public AndroidOSUtility(AndroidJavaObject caller, PluginDefine[] plugins) : base(caller, plugins)
        {}

        public string GetOSVersion()
        {
            return m_Caller.Call<string>("getOSVersion");
        }

        public string GetDeviceModel()
        {
            return m_Caller.Call<string>("getDeviceModel");
        }

        public string GetDeviceID()
        {
            return m_Caller.Call<string>("getDeviceID");
        }

        public string GetLastLogPath()
        {
            return m_Caller.Call<string>("getLastLogPath");
        }

        /// <summary>
        /// DeviceHelper.GetTotalMemory gives 0 instead when there is no OS service.
        /// </summary>
        public long GetTotalRAMInBytes()
        {
            return m_Caller.Call<long>("getTotalRAMInBytes");
        }

        public string GetBundleVersion()
        {
            return m_Caller.Call<string>("getBundleVersion");
        }

        public string GetBuildVersion()
        {
            return m_Caller.Call<string>("getBuildVersion");
        }

        public RETLocaleInfo GetLocale()
        {
            // Null when Java returns an empty or null string; DeviceHelper.GetRegion then yields
            // an empty region.
            return Decode<RETLocaleInfo>(m_Caller.Call<string>("getLocale"));
        }

        public int GetNetworkStatus()
        {
            // A raw int from Java; DeviceHelper.GetNetworkStatus does not use it and reads the
            // engine's reachability instead.
            return m_Caller.Call<int>("getNetworkStatus");
        }

        public string GetUnprocessedURLRequest()
        {
            return m_Caller.Call<string>("getUnprocessedURLRequest");
        }

        public void ScheduleLocalNotifications(PARAMNotificationList notifications)
        {
            // The whole list travels as a single JSON string.
            m_Caller.Call("scheduleLocalNotifications", JsonUtility.ToJson(notifications));
        }

        public void ClearLocalNotifications()
        {
            // Takes no id, so DeviceHelper.CancelNotification clears all local notifications
            // whatever id it is given.
            m_Caller.Call("clearLocalNotifications");
        }

        public bool IsAppInstalled(string identifer)
        {
            return m_Caller.Call<bool>("isAppInstalled", identifer);
        }

        public void ShowGDPR(string title, string message, string linkTitle, string linkUrl, string agreeTitle, string cancelTitle)
        {
            // Returns at once; the player's answer comes back later as a GDPR message.
            m_Caller.Call("showGDPR", title, message, linkTitle, linkUrl, agreeTitle, cancelTitle);
        }
    }
}
