/*
 * Plain data holder with public fields for an object's id, type, timestamps and temporary flag.
 */
namespace Evrario
{
    public class ServerObjectDocument
    {
        public string objectID;
        public string objectType;
        public long deletedOn;
        public long createdOn;
        public long updatedOn;
        public bool isTempObject;
    }
}
