/*
 * Backend error for badly formatted connection data; its only constructor requires the underlying
 * exception as the inner cause.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class InvalidServerDataException : BackendException
    {
        public InvalidServerDataException(System.Exception innerException) : 
            base("The connection data is not correctly formatted", innerException)
        {
        }
    }
}
