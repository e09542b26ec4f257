/*
 * Signals HTTP 407 from a proxy that requires authentication, and keeps the underlying exception
 * as its inner exception.
 */
using System;
using System.Net;

namespace LorleRix.Backend.Exceptions
{
    public class ProxyAuthenticationFailedException : BackendHttpException
    {
        public ProxyAuthenticationFailedException(Exception innerException) : base(
            HttpStatusCode.ProxyAuthenticationRequired, innerException)
        {
        }
    }
}
