using System;

namespace LorleRix.Backend.Exceptions
{
    /// <summary>
    /// Exception thrown when an argument being handed off from the CRM shell is invalid.
    /// </summary>
    public class InvalidBackendArgumentException : BackendException
    {
        /// <summary>
        /// Pass-through constructor.
        /// </summary>
        /// <param name="message">Message object.</param>
        public InvalidBackendArgumentException(string message) : base(message) { }

        /// <summary>
        /// Pass-through constructor.
        /// </summary>
        /// <param name="message">Message object.</param>
        /// <param name="innerException">An inner exception that may have occurred.</param>
        public InvalidBackendArgumentException(string message, Exception innerException) : base(message, innerException) { }
    }
}
