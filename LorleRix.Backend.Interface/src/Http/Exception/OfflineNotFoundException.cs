/*
 * NotFoundException variant with a fixed message that the object was missing from the cache, and a
 * null inner exception.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class OfflineNotFoundException : NotFoundException
    {
        public OfflineNotFoundException() : base("The requested object was not found in the cache", null)
        {
        }
    }
}
