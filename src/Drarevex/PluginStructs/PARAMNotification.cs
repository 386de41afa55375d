/*
 * Describes one local notification, plus a wrapper list of them passed together to
 * ScheduleLocalNotifications.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class PARAMNotification
    {
        public int timeFromNowInSeconds;
        public string text;
        public string action;
        public string sound;
        public int badgeCount;
    }

    [Serializable]
    public class PARAMNotificationList
    {
        /// <summary>
        /// A null or empty array is passed on to the providers unchanged.
        /// </summary>
        public PARAMNotification[] notifications;
    }
}
