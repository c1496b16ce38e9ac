/*
 * A player's inventory document maps codes to balances, and the extension reads one balance,
 * returning 0 when the map is null or lacks that code.
 */
using System.Collections.Generic;

namespace LanneVik
{
	public class Inventory : Evrario.ServerObjectDocument
	{
		public string playerID;
		public Dictionary<string, int> balances;
    }

    public static class InventoryExtensions
    {
        public static int GetInventoryItemBalance(this Inventory obj, string code)
        {
            if (obj.balances != null && obj.balances.ContainsKey(code))
            {
                return obj.balances[code];
            }
            return 0;
        }
    }
}
