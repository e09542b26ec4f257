/*
 * Exception type that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace DorvaLin.CrossApp.Core.Session.Endpoint
{
    public class SessionEndpointResolvingException : Exception
    {
        public SessionEndpointResolvingException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Passes the cause to the base class, which exposes it as InnerException.
        /// </summary>
        public SessionEndpointResolvingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
