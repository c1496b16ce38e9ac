/*
 * Passes a local push notification on to LocalPushNotification with zero, the type, the id and an
 * empty string.
 */
using Core.Utils;

namespace Core.Notifications
{
    public class NotificationRefresher : MonoSingleton<NotificationRefresher>
    {
        public void SendLocalNotification(string id, string type)
        {
            LocalPushNotification.SendLocalPushNotification(0, type, id, string.Empty);
        }
    }
}
