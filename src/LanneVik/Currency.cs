/*
 * A typed server document describing a currency: its names, code, image link, registration gift
 * and purchase rules.
 */
namespace LanneVik
{
	public class Currency : Evrario.ServerObjectDocument
	{
		public PurchaseRule[] purchaseRules;
		public string name;
		public string plural;
		public string code;
		public string giftedAtRegistration;
		public string imageUrl;
    }
}
