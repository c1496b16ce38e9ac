/*
 * Adds nothing to BaseBehaviour and only gives subclasses a separate base type.
 */
namespace Core.Utils
{
    public class RequestBaseBehaviour : BaseBehaviour
    {
    }
}
