/*
 * Schedules three daily reminder notifications and cancels them when the notification manager
 * asks. Awake subscribes both handlers to static callbacks on LocalNotificationsManager, so the
 * manager decides when scheduling and clearing run. Each reminder is built from an id and a day
 * offset taken at the same index, and it fires at the configured time of day that many days ahead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DailyReminderAlert : MonoBehaviour
{
    /// <summary>
    /// The two lists are paired by index and must stay the same length: id 2 fires 1 day ahead, id
    /// 3 fires 3 days ahead and id 4 fires 5 days ahead.
    /// </summary>
    List<int> notificationIds = new List<int>() { 2, 3, 4 };
    List<int> days = new List<int>() { 1, 3, 5 };

    void Awake()
    {
        LocalNotificationsManager.ScheduleLocalNotificationsCallback += OnScheduleLocalNotifications;
        LocalNotificationsManager.ClearNotificationsCallback += OnClearNotificationsCallback;
    }
    void OnScheduleLocalNotifications(LocalNotificationsManager localNotificationsManager)
    {
        // Only scheduling checks this setting. Clearing always cancels all three ids.
        if (GameSettings.pushTimerEnable < 1) return;
        for (int i = 0; i < notificationIds.Count; i++)
        {
            LocalNotificationData data = new LocalNotificationData();
            data.id = notificationIds[i];
            data.alertTitle = Localization.Get("daily_reminder_alert_title");
            data.alertBody = Localization.Get("daily_reminder_alert_body");
            data.delay = CalculateDelay(days[i]);

            localNotificationsManager.ScheduleNotification(data);
        }
    }
    void OnClearNotificationsCallback(LocalNotificationsManager localNotificationsManager)
    {
        for (int i = 0; i < notificationIds.Count; i++)
        {
            localNotificationsManager.CancelNotification(notificationIds[i]);
            localNotificationsManager.ClearNotification(notificationIds[i]);
        }
    }
    int CalculateDelay(int days)
    {
        // pushTimerTime is read as seconds since midnight. For example, 66600 gives hour 18 and
        // min 30.
        int hour = GameSettings.pushTimerTime / 3600;
        int min = (GameSettings.pushTimerTime - hour * 3600) / 60;
        DateTime now = DateTime.Now;
        DateTime specified = new DateTime(now.Year, now.Month, now.Day, hour, min, 0);
        // Days are added to today's slot, not to the current time. At 20:00 with an 18:30 slot and
        // 1 day, the delay is 81000 seconds (22.5 hours).
        specified = specified.AddDays(days);
        return (int)(specified - now).TotalSeconds;
    }
}
