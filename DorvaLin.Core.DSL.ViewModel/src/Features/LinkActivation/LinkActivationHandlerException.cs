/*
 * Exception type for link activation failures, carrying a settable display text kept apart from
 * the exception message.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.LinkActivation
{
    public class LinkActivationHandlerException : Exception
    {
        /// <summary>
        /// No constructor sets this, so it stays null until assigned after construction.
        /// </summary>
        public string ErrorMessageToDisplay { get; set; }

        public LinkActivationHandlerException()
            : base() { }

        public LinkActivationHandlerException(string message)
            : base(message) { }

        public LinkActivationHandlerException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
