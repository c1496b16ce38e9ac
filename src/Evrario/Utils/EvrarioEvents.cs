/*
 * Static events that let systems announce that game settings, inventory items, the bank or the
 * server's country code have arrived. Each Send method raises its event only when a handler is
 * attached, so with no listeners it does nothing and writes no log line. Handlers run
 * synchronously in subscription order, and one that throws stops the rest.
 */
using UnityEngine;
using Core.Debugging;

namespace Evrario.Utils
{
    public class EvrarioEvents
    {

        public delegate void BasicEvent();

        public static event BasicEvent GameSettingsUpdated;
        /// <summary>
        /// This is the only Send method here that doesn't log, and XPManager subscribes to it to
        /// refresh its cached XP settings.
        /// </summary>
        public static void SendGameSettingsUpdatedEvent()
        {
            if (GameSettingsUpdated != null)
            {
                GameSettingsUpdated();
            }
        }

        public static event BasicEvent InventoryItemsFetched;
        public static void SendInventoryItemsFetchedEvent()
        {
            if (InventoryItemsFetched != null)
            {
                Debugger.Log("Event InventoryItemsFetched sent", Debugger.Severity.MESSAGE);

                InventoryItemsFetched();
            }
        }

        public static event BasicEvent BankFetched;
        public static void SendBankFetchedEvent()
        {
            if (BankFetched != null)
            {
                Debugger.Log("Event BankFetched sent", Debugger.Severity.MESSAGE);

                BankFetched();
            }
        }

        public static event BasicEvent ServerRecievedCountryCode;
        public static void SendServerRecievedCountryCodeEvent()
        {
            if (ServerRecievedCountryCode != null)
            {
                Debugger.Log("Event ServerRecievedCountryCode sent", Debugger.Severity.MESSAGE);
                ServerRecievedCountryCode();
            }
        }
    }
}
