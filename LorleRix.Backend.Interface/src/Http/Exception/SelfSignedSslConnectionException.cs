/*
 * Backend error with a fixed message for an SSL connection that failed against a server with a
 * self-signed certificate; it carries no inner exception.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class SelfSignedSslConnectionException: BackendException
    {
        public SelfSignedSslConnectionException() : 
            base("SSL Connection couldn't be established to server with self signed certificate")
        {
        }
    }
}
