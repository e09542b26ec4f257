/*
 * Wraps the underlying failure under a fixed message when a secure connection to the server can't
 * be set up.
 */
using System;

namespace LorleRix.Backend.Exceptions
{
    public class ConnectionSecurityException : BackendException
    {
        public ConnectionSecurityException(Exception innerException)
            : base("Failed to establish a secure connection to the server.",
                innerException)
        {
        }
    }
}
