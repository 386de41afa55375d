/*
 * Holds local-notification settings and cancels the device notifications whose ids are the
 * ELocalNotificationType values.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationManager : Singleton<NotificationManager>
{
    /// <summary>
    /// The numeric values double as device notification ids, and Begin and End bound the range that
    /// is cleared below.
    /// </summary>
    public enum ELocalNotificationType
    {
		Begin = 99,
        Bank = 100,
        FinancialCenter = 101,
        Port = 102,
        Revenue = 103,
        BuildingComplete = 104,
		End = 105
    }

    public class NoticeData
    {
        public ELocalNotificationType eType;
        public string title;
        public string message;
        public int seconds;
        public bool sound;
    }

    Dictionary<ELocalNotificationType, NoticeData> noticeDic = new Dictionary<ELocalNotificationType, NoticeData>();
    public bool NotificationOn = true;

	public NotificationManager() 
	{

	}

    public void Awake()
    {

    }

    void SetLocalNotification(ELocalNotificationType type, int seconds, string arg = null)
    {

    }

    void SetLocalNotification(ELocalNotificationType type, System.DateTime time, string arg = null)
    {
        // A time at or before now is dropped rather than scheduled with zero or negative seconds.
        if (time <= Utils.Now())
            return;
        var seconds = (int)Utils.Countdown(time);
        SetLocalNotification(type, seconds, arg);
    }

	private void ClearAllLocalNotification() {
		// Cancels ids 99 through 104: Begin is included and End is excluded.
		for(int i =(int)ELocalNotificationType.Begin; i < (int)ELocalNotificationType.End; i++) {
			DeviceHelper.CancelNotification(i);
		}
	}

    public void OnApplicationPause(bool pause)
    {
        
    }

    void ScheduleLocalNotifications()
    {

    }

    int MoreThan1Min(int seconds)
    {
        // Clamps to at least a minute, so 30 gives 60 and 90 stays 90.
        return seconds > 60 ? seconds : 60;
    }
}
