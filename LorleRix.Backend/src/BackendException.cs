using System;

namespace LorleRix.Backend
{
    /// <summary>
    /// Base of the failures the backend reports; it derives from the interface part's
    /// BackendException, so handlers that catch either one catch both.
    /// </summary>
    public class BackendException : Interface.BackendException
    {
        public BackendException()
        {
        }

        public BackendException(string message) : base(message, null)
        {
        }

        public BackendException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
