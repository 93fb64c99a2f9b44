// Stand-in for the device's local-notification service (the native plug-in under
// LocalNotificationsManager): it keeps the notifications scheduled by id, as the device holds them
// until they fire, drops them when cancelled, and logs every request. Nothing is ever shown, so
// clearing shown notifications only logs.
using System.Collections.Generic;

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
    public static readonly List<string> Log = new List<string>();

    public static void Schedule(int id, string title, string body, int delaySeconds)
    {
        Pending[id] = new Notification { id = id, title = title, body = body, delaySeconds = delaySeconds };
        Log.Add("schedule " + id + " " + delaySeconds + " " + title + ": " + body);
    }

    public static void Cancel(int id)
    {
        Pending.Remove(id);
        Log.Add("cancel " + id);
    }

    public static void Clear(int id)
    {
        Log.Add("clear " + id);
    }
}
