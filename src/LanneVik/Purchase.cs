/*
 * A server document recording a purchase by its product code.
 */
namespace LanneVik
{
	public class Purchase : Evrario.ServerObjectDocument
	{
		public string productCode;
    }
}
