/*
 * Backend error for failed proxy server authentication; its only constructor requires the
 * underlying exception as the inner cause.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class ProxyAuthenticationFailedException : BackendException
    {
        public ProxyAuthenticationFailedException(System.Exception innerException) : 
            base("The proxy server authentication failed.", innerException)
        {
        }
    }
}
