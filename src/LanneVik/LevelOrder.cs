/*
 * A server document holding an ordered array of level IDs.
 */
namespace LanneVik
{
	public class LevelOrder : Evrario.ServerObjectDocument
	{
		public string[] orderedLevelIDs;
    }
}
