/*
 * Plain System.Exception, not a BackendException, created with no message and no inner exception.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class UnsupportedMediaTypeException : System.Exception
    {
        public UnsupportedMediaTypeException()
        {
        }
    }
}
