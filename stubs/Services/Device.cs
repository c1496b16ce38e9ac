// Stand-in for the device services in Core: haptics (counted), the app-delegate bridge and local push notifications (printed).
using System;
using System.Collections.Generic;

namespace Core
{
    public class HapticFeedbackManager
    {
        public static readonly HapticFeedbackManager LIGHT_IMPACT_HAPTIC = new HapticFeedbackManager("light impact");

        public static int triggerCount;
        public static string lastTriggered;

        private readonly string m_name;

        private HapticFeedbackManager(string name) { m_name = name; }

        public void Trigger()
        {
            triggerCount++;
            lastTriggered = m_name;
        }
    }

    public class AppDelegateLoudspeaker
    {
        public static readonly AppDelegateLoudspeaker Instance = new AppDelegateLoudspeaker();

        public bool IsReadyForMessages { get; private set; }

        public void SetReadyForMessages() { IsReadyForMessages = true; }
    }

    public static class LocalPushNotification
    {
        public static readonly List<string> Scheduled = new List<string>();

        public static void SendLocalPushNotification(long timeInMilliSeconds, string title, string message, string data)
        {
            string note = string.Format("in {0}s: {1} - {2}", timeInMilliSeconds / 1000, title, message);
            Scheduled.Add(note);
            Console.WriteLine("Push scheduled " + note);
        }

        public static void CancelAllLocalNotifications()
        {
            if (Scheduled.Count > 0)
                Console.WriteLine("Push cancelled: " + Scheduled.Count);
            Scheduled.Clear();
        }
    }
}
