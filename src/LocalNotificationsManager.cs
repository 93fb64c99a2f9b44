/*
 * Hands the game's local notifications to the device. The alerts (DailyReminderAlert,
 * EnergyFullAlert) hook into the two static callbacks: when the app is paused or quits, every
 * pending notification is cleared and, if the player allows notifications, scheduled anew; when
 * the app starts or resumes they are cleared. The player's choice is kept in PlayerPrefs.
 */
using UnityEngine;

public class LocalNotificationsManager : MonoBehaviour
{
    public static Callback<LocalNotificationsManager> ScheduleLocalNotificationsCallback;
    public static Callback<LocalNotificationsManager> ClearNotificationsCallback;

    private static LocalNotificationsManager _instance;

    public static LocalNotificationsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(LocalNotificationsManager)) as LocalNotificationsManager;
            }
            return _instance;
        }
    }

    public bool IsAllowed
    {
        get { return PlayerPrefs.GetInt("notificationsAllowed", 1) == 1; }
        set
        {
            PlayerPrefs.SetInt("notificationsAllowed", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    void Awake()
    {
        if (_instance == null || _instance == this)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        ClearAll();
    }

    void OnDestroy()
    {
        // The alerts subscribe once in Awake; a new game session subscribes them again.
        if (_instance == this)
        {
            ScheduleLocalNotificationsCallback = null;
            ClearNotificationsCallback = null;
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            ScheduleAll();
        }
        else
        {
            ClearAll();
        }
    }

    void OnApplicationQuit()
    {
        ScheduleAll();
    }

    private void ScheduleAll()
    {
        ClearAll();
        if (IsAllowed && ScheduleLocalNotificationsCallback != null)
        {
            ScheduleLocalNotificationsCallback(this);
        }
    }

    private void ClearAll()
    {
        if (ClearNotificationsCallback != null)
        {
            ClearNotificationsCallback(this);
        }
    }

    public void ScheduleNotification(LocalNotificationData data)
    {
        LocalNotifications.Schedule(data.id, data.alertTitle, data.alertBody, data.delay);
    }

    public void CancelNotification(int id)
    {
        LocalNotifications.Cancel(id);
    }

    public void ClearNotification(int id)
    {
        LocalNotifications.Clear(id);
    }
}
