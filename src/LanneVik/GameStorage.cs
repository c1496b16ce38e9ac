/*
 * A server document storing an untyped Hashtable of data under a storage key.
 */
using System.Collections;

namespace LanneVik
{
	public class GameStorage : Evrario.ServerObjectDocument
	{
		public Hashtable data;
		public string storageKey;
    }
}
