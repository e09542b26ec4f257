/*
 * Represents an HTTP 412 PreconditionFailed reply; the status code is its only content.
 */
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class IncorrectETagException : BackendHttpException
    {
        public IncorrectETagException()
            : base(HttpStatusCode.PreconditionFailed)
        {
        }
    }
}
