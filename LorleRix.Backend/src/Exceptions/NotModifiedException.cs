/*
 * Represents an HTTP 304 reply as an exception that carries only its status code.
 */
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class NotModifiedException : BackendHttpException
    {
        public NotModifiedException()
            : base(HttpStatusCode.NotModified)
        {
        }
    }
}
