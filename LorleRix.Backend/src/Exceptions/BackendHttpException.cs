/*
 * Base for backend errors tied to an HTTP status: each constructor builds the message from the
 * numeric code and the enum name, so 404 gives "Backend call returned 404 NotFound.", appends any
 * extra text after a colon, and keeps the code in StatusCode.
 */
using System;
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class BackendHttpException : BackendException
    {
        public HttpStatusCode StatusCode { get; }

        public BackendHttpException(HttpStatusCode statusCode) : this(statusCode, (Exception) null)
        {
            StatusCode = statusCode;
        }

        /// <summary>
        /// Passes a null inner exception, so the message uses the colon-and-extra-info form even
        /// when extraInfo is empty.
        /// </summary>
        public BackendHttpException(HttpStatusCode statusCode, string extraInfo) : this(statusCode, extraInfo, null)
        {
        }

        public BackendHttpException(HttpStatusCode statusCode, Exception innerException) :
            base($"Backend call returned {(int) statusCode} {statusCode}.", innerException)
        {
            StatusCode = statusCode;
        }

        public BackendHttpException(HttpStatusCode statusCode, string extraInfo, Exception innerException) :
            base($"Backend call returned {(int) statusCode} {statusCode}: {extraInfo}", innerException)
        {
            StatusCode = statusCode;
        }
    }
}
