/*
 * Signals an HTTP 409 reply, with the message "Backend call returned 409 Conflict."
 */
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class ConflictException : BackendHttpException
    {
        public ConflictException() : base(HttpStatusCode.Conflict)
        {
        }
    }
}
