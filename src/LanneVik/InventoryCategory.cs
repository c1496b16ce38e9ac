/*
 * A serializable server document naming an inventory category and its code.
 */
namespace LanneVik
{
	[System.Serializable]
	public class InventoryCategory : Evrario.ServerObjectDocument
	{
		public string name;
		public string code;
    }
}
