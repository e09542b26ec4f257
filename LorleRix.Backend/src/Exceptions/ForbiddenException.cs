/*
 * Signals an HTTP 403 reply, with the message "Backend call returned 403 Forbidden."
 */
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class ForbiddenException : BackendHttpException
    {
        public ForbiddenException() : base(HttpStatusCode.Forbidden)
        {
        }
    }
}
