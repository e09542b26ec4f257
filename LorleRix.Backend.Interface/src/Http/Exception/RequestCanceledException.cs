/*
 * Backend error for a canceled request, always built around the exception that caused the
 * cancellation.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class RequestCanceledException : BackendException
    {
        public RequestCanceledException(System.Exception innerException) : base("The request was canceled", innerException)
        {
        }
    }
}
