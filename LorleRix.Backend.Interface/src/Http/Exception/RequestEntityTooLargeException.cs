/*
 * Backend error with a fixed message saying the request was too large.
 */
namespace LorleRix.Backend.Interface.Http.Exception
{
    public class RequestEntityTooLargeException : BackendException
    {
        public RequestEntityTooLargeException() : base("The request was too large.")
        {
        }
    }
}
