/*
 * Signals an HTTP 415 reply, with the message "Backend call returned 415 UnsupportedMediaType."
 */
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class UnsupportedMediaTypeException : BackendHttpException
    {
        public UnsupportedMediaTypeException() : base(HttpStatusCode.UnsupportedMediaType)
        {
        }
    }
}
