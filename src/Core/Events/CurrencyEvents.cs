/*
 * Sends a new currency balance to every CurrencyUpdate listener, and does nothing when there are
 * none.
 */
namespace Core.Events
{
    public class CurrencyEvents
    {
        public static event System.Action<int> CurrencyUpdate;
        public static void SendEventCurrencyUpdate(int balance)
        {
            if (CurrencyUpdate != null)
            {
                CurrencyUpdate(balance);
            }
        }
    }
}
