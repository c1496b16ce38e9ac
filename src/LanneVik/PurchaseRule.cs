/*
 * A serializable rule document linking a product code to a multiplier and a quantity.
 */
using System;

namespace LanneVik
{
    [System.Serializable]
	public class PurchaseRule : Evrario.ServerObjectDocument
    {
        public string productCode;
        public int multiplier;
        public int quantity;
    }
}
