/*
 * Backend error for a device without a server connection; its only constructor requires the
 * causing exception as the inner cause.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class NoConnectionException : BackendException
    {
        public NoConnectionException(System.Exception innerException) : 
            base("The device doesn not have a connection to the server.", innerException)
        {
        }
    }
}
