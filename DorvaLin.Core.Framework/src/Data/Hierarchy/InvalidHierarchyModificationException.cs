using System;

namespace DorvaLin.Core.Framework.Data.Hierarchy
{
    /// <summary>
    /// Represents errors that occur when requested change to hierarchy is invalid
    /// </summary>
    public class InvalidHierarchyModificationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidHierarchyModificationException" /> class.
        /// </summary>
        public InvalidHierarchyModificationException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidHierarchyModificationException" /> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InvalidHierarchyModificationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidHierarchyModificationException" /> class with a specified error message and a
        /// reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception, or a null reference if no
        /// inner exception is specified.
        /// </param>
        /// <remarks>
        /// An exception that is thrown as a direct result of a previous exception should include a reference to the previous exception
        /// in the InnerException property. The InnerException property returns the same value as was passed into the constructor, or
        /// a null reference if the inner exception value was not supplied to the constructor. This property is read-only.
        /// </remarks>
        public InvalidHierarchyModificationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
