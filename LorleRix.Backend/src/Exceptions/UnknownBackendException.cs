/*
 * Wraps a backend call failure of an unrecognized kind and keeps it as the inner exception.
 */
using System;

namespace LorleRix.Backend.Exceptions
{
    public class UnknownBackendException : BackendException
    {
        public UnknownBackendException(Exception innerException) : base(
            "Backend call failed with an unknown exception.", innerException)
        {
        }
    }
}
