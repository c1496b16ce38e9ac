/*
 * A rarity document whose weight is the relative chance XPManager uses in weighted item draws.
 */
namespace LanneVik
{
	[System.Serializable]
	public class ItemRarity : Evrario.ServerObjectDocument
	{
		public string name;
		public string description;
		public string code;
		public float weight;
		public int payback;
    }
}
