/*
 * Extension methods that read a Product's costs and side effects. Only the first cost counts, and
 * null arrays or null side-effect entries are skipped instead of causing an error.
 */
using System.Collections.Generic;

namespace LanneVik
{
    public static class ProductExtensions
    {
        /// <summary>
        /// Returns the first cost's value, or -1 when there is no cost, so -1 marks a product
        /// without a price.
        /// </summary>
        public static int GetCost(this Product obj)
        {
            int cost = -1;

            // Get cost if there is one
            if (obj.costs != null && obj.costs.Length > 0)
            {
                cost = obj.costs[0].value;
            }

            return cost;
        }

        /// <summary>
        /// Returns the currency code of that same first cost, or an empty string when there is
        /// none.
        /// </summary>
        public static string GetCostCurrency(this Product obj)
        {
            string currency = string.Empty;

            // Get cost if there is one
            if (obj.costs != null && obj.costs.Length > 0)
            {
                currency = obj.costs[0].relatedCode;
            }

            return currency;
        }


  


        /// <summary>
        /// Collects the relatedCode of every non-null side effect in order, keeping duplicates and
        /// not filtering by kind.
        /// </summary>
        public static List<string> GetInventoryItemCodes(this Product obj)
        {
            List<string> inventoryItemsCodes = new List<string>();

            if (obj.sideEffects != null)
            {
                for (int i = 0; i < obj.sideEffects.Length; ++i)
                {
                    if (obj.sideEffects[i] != null)
                    {
                        inventoryItemsCodes.Add(obj.sideEffects[i].relatedCode);
                    }
                }
            }

            return inventoryItemsCodes;
        }

		/// <summary>
		/// Sums quantity over every side effect whose relatedCode matches. Example: two matching
		/// entries of 100 and 50 give 150, and no match gives 0.
		/// </summary>
		public static int GetCurrencyQuantity(this Product obj, string currencyCode)
        {
            int quantity = 0;

            if (obj.sideEffects != null)
            {
                for (int i = 0; i < obj.sideEffects.Length; ++i)
                {
                    if (obj.sideEffects[i] != null && obj.sideEffects[i].relatedCode == currencyCode)
                    {
                        quantity += obj.sideEffects[i].quantity;
                    }
                }
            }

            return quantity;
        }
    }
}
