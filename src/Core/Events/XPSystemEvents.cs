/*
 * Static event hub for experience points: each Send method raises its event with the given
 * argument only when a handler is subscribed, so calls with no listeners do nothing.
 */
using LanneVik;

namespace Core.Events
{
    public class XPSystemEvents
    {
        /// <summary>
        /// Parameterless delegate type, used only by the LevelUp event.
        /// </summary>
        public delegate void LevelUpEventDelegate();

        public static event System.Action<int> XPUpdated;
        public static void SendXPEarnedEvent(int xp)
        {
            if (XPUpdated != null)
            {
                XPUpdated(xp);
            }
        }

        public static event LevelUpEventDelegate LevelUp;
        public static void SendLevelUpEvent()
        {
            if (LevelUp != null)
            {
                LevelUp();
            }
        }
        
        public static event System.Action<bool> DoubleXPLevelUp;
        public static void SendDoubleXPLevelUp(bool flash)
        {
            if (DoubleXPLevelUp != null)
            {
                DoubleXPLevelUp(flash);
            }
        }
    }
}
