/*
 * Schedules an "energy full" notification for each character that is still refilling, and cancels
 * those notifications on request. Awake hooks both handlers into static callbacks on
 * LocalNotificationsManager. Each entry from GetRestoreEnergyAllCharacters pairs a character name
 * with a delay in seconds, which becomes the notification delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnergyFullAlert : MonoBehaviour
{
    int notificationId = 5;
    /// <summary>
    /// Ids run upward from 5, one per scheduled character. Clearing cancels the fixed range 5 to
    /// 10, so charAmount caps which ids are cleaned up.
    /// </summary>
    int charAmount = 6;
    void Awake()
    {
        LocalNotificationsManager.ScheduleLocalNotificationsCallback += OnScheduleLocalNotifications;
        LocalNotificationsManager.ClearNotificationsCallback += OnClearNotificationsCallback;
    }
    void OnDestroy()
    {
        LocalNotificationsManager.ScheduleLocalNotificationsCallback -= OnScheduleLocalNotifications;
        LocalNotificationsManager.ClearNotificationsCallback -= OnClearNotificationsCallback;
    }
    void OnScheduleLocalNotifications(LocalNotificationsManager localNotificationsManager)
    {
        if (GameSettings.pushEnergyFullEnable < 1) return;
        int idx = 0;
        foreach (KeyValuePair<string, int> pair in PlayersController.Instance.GetRestoreEnergyAllCharacters())
        {
            // Entries with a zero delay are skipped and use no id, so the ids of scheduled entries
            // stay contiguous.
            if (pair.Value == 0) continue;
            LocalNotificationData data = new LocalNotificationData();
            data.id = notificationId + idx;
            data.alertTitle = Localization.Get("energy_full_alert_title");
            data.alertBody = string.Format(Localization.Get("energy_character_full_alert"), pair.Key);
            data.delay = pair.Value;
            localNotificationsManager.ScheduleNotification(data);
            ++idx;
        }
    }
    void OnClearNotificationsCallback(LocalNotificationsManager localNotificationsManager)
    {
        for (int i = notificationId; i < notificationId + charAmount; i++)
        {
            localNotificationsManager.CancelNotification(i);
            localNotificationsManager.ClearNotification(i);
        }
    }
}
