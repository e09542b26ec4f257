/*
 * Server-side error that defaults to HTTP 500; ExceptionCode can be set only from within this
 * assembly.
 */
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class InternalServerErrorException : BackendHttpException
    {
        public string ExceptionCode { get; internal set; }

        public InternalServerErrorException() : this(HttpStatusCode.InternalServerError)
        {
        }

        /// <summary>
        /// Accepts any status code, so other server-side codes can share this type.
        /// </summary>
        public InternalServerErrorException(HttpStatusCode statusCode) : base(statusCode)
        {
        }

        public InternalServerErrorException(string message) : base(HttpStatusCode.InternalServerError, message)
        {
        }
    }
}
