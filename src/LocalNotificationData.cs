/*
 * One local notification as the alerts build it: an id, the title and body texts and the delay in
 * seconds from now.
 */
public class LocalNotificationData
{
    public int id;
    public string alertTitle;
    public string alertBody;
    public int delay;
}
