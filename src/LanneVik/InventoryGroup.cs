/*
 * A serializable server document describing an inventory group: its name, description, consumable
 * flag, code and image.
 */
namespace LanneVik
{
	[System.Serializable]
	public class InventoryGroup : Evrario.ServerObjectDocument
	{
		public string name;
		public string description;
		public bool consumable;
		public string code;
		public string imageURL;
    }
}
