/*
 * Declares an Exception subclass that adds no state and whose constructors pass any message and
 * inner exception straight to the base class.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.Documents
{
    using System;

    public class CrossDocumentLoadException : Exception
    {
        public CrossDocumentLoadException()
        {
        }

        public CrossDocumentLoadException(string message) : base(message)
        {
        }

        /// <summary>
        /// The wrapped exception stays available as InnerException, so the original cause survives
        /// when the failure is rethrown as this type.
        /// </summary>
        public CrossDocumentLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
