/*
 * Signals an HTTP 404 reply, either bare or with a message and cause.
 */
using System;
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class NotFoundException : BackendHttpException
    {
        public NotFoundException() : base(HttpStatusCode.NotFound)
        {
        }

        /// <summary>
        /// The message goes after the colon, e.g. "Backend call returned 404 NotFound: " plus the
        /// message.
        /// </summary>
        public NotFoundException(string message, Exception innerException)
            : base(HttpStatusCode.NotFound, message, innerException)
        {
        }
    }
}
