/*
 * Derives from Exception directly, so handlers that catch BackendException won't catch it.
 */
using System;

namespace LorleRix.Backend.Exceptions
{
    public class InvalidSessionException : Exception
    {
        public InvalidSessionException() : base("The current backend session is not valid.")
        {
        }
    }
}
