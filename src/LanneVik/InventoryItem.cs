/*
 * A serializable inventory item document; XPManager finds items by clientID, separates giveaways
 * through groupId and reads each item's rarity by clientID.
 */
namespace LanneVik
{
	[System.Serializable]
	public class InventoryItem : Evrario.ServerObjectDocument
	{
		public string name;
		public string description;
		public bool consumable;
		public string categoryID;
		public string groupId;
		public string imageURL;
		public string code;
		public string clientID;
		public int maxQuantity;
		public PurchaseRule[] purchaseRules;

        public string itemRarityID;
    }
}
