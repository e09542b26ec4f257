/*
 * Fallback backend error for failures that have no specific mapping. One constructor wraps an
 * arbitrary exception; the other puts an unmapped HTTP status code into its message, formatted by
 * its enum name, e.g. "NotFound".
 */
using System.Net;
using System;

namespace LorleRix.Backend.Interface.Http.Exception
{
    public class UnknownBackendException : BackendException
    {
        public UnknownBackendException(System.Exception innerException) : 
            base("This exception was not correctly wrapped", innerException)
        {
        }

        public UnknownBackendException(HttpStatusCode responseStatusCode) : 
            base($"The http status code {responseStatusCode} does not have a correct exception wrapping")
        {
        }
    }
}
