/*
 * Tells every SystemBackPressed listener that the system back button was pressed, and does nothing
 * when there are none.
 */
namespace Core.Events
{
    public class GeneralEvents
    {
        public delegate void BasicEvent();

        public static event BasicEvent SystemBackPressed;
        public static void SendSystemBackPressedEvent()
        {
            if (SystemBackPressed != null)
            {
                SystemBackPressed();
            }
        }
    }
}
