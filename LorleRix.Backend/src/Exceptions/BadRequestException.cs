/*
 * Signals an HTTP 400 reply, with the message "Backend call returned 400 BadRequest."
 */
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class BadRequestException : BackendHttpException
    {
        public BadRequestException() : base(HttpStatusCode.BadRequest)
        {
        }
    }
}
