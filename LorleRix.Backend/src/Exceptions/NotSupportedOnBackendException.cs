using System;

namespace LorleRix.Backend.Exceptions
{
    /// <summary>
    /// Standard exception thrown when an action is not available on the current backend.
    /// </summary>
    public class NotSupportedOnBackendException : BackendException
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public NotSupportedOnBackendException() : base("This operation is not available on the backend.") { }

        /// <summary>
        /// Wrapped base-constructor.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public NotSupportedOnBackendException(string message) : base(message) { }

        /// <summary>
        /// Wrapped base-constructor with inner exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception.</param>
        public NotSupportedOnBackendException(string message, Exception innerException) : base(message, innerException) { }
    }
}
