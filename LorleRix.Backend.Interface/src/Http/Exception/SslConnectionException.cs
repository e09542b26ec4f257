/*
 * Backend error for an SSL connection that could not be established; it always carries the
 * underlying exception as the inner cause.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class SslConnectionException : BackendException
    {
        public SslConnectionException(System.Exception innerException) : base("SSL Connection couldn't be established", innerException)
        {
        }
    }
}
