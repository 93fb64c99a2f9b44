// Stand-in for the device's local-notification service (the native plug-in under
// LocalNotificationsManager): it keeps the notifications scheduled by id, as the device holds them
// until they fire, and drops them when cancelled, logging each one scheduled and each one dropped.
// Nothing is ever shown, so clearing shown notifications does nothing.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotifications
{
    public class Notification
    {
        public int id;
        public string title;
        public string body;
        public int delaySeconds;
    }

    public static readonly Dictionary<int, Notification> Pending = new Dictionary<int, Notification>();

    public static void Schedule(int id, string title, string body, int delaySeconds)
    {
        Pending[id] = new Notification { id = id, title = title, body = body, delaySeconds = delaySeconds };
        Debug.Log("LocalNotifications: schedule " + id + " in " + delaySeconds + " s: " + title + ": " + body);
    }

    public static void Cancel(int id)
    {
        if (Pending.Remove(id))
        {
            Debug.Log("LocalNotifications: cancel " + id);
        }
    }

    public static void Clear(int id)
    {
    }
}
