/*
 * Signals an HTTP 413 reply, with no inner exception or extra text.
 */
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class RequestEntityTooLargeException : BackendHttpException
    {
        public RequestEntityTooLargeException()
            : base(HttpStatusCode.RequestEntityTooLarge)
        {
        }
    }
}
