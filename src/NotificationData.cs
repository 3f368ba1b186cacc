/*
 * Holds notifications that Initialize maps from JSON into the static Notifications array; the
 * returned instance is discarded.
 */
using LitJson;

public class NotificationData
{
    public struct Notification
    {
        public int type;
        public string body;
        public int min;
    };
    public static Notification[] Notifications;

    public static void Initialize(string json)
    {
        NotificationData notificationdata = JsonMapper.ToObject<NotificationData>(json);
    }

}
