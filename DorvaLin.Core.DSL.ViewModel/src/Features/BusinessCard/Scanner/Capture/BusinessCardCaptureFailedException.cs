/*
 * Exception for a failed business card image capture. ErrorMessageToDisplay carries text for the
 * user, kept apart from the exception's technical Message.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Capture
{
    public class BusinessCardCaptureFailedException : Exception
    {
        private const string MESSAGE = "Failed to capture business card image.";

        public string ErrorMessageToDisplay { get; }

        public BusinessCardCaptureFailedException(string errorMessageToDisplay) : base("Failed to capture business card image.")
        {
            ErrorMessageToDisplay = errorMessageToDisplay;
        }

        /// <summary>
        /// Only this overload lets the caller supply Message. The other two use the fixed
        /// capture-failure text.
        /// </summary>
        public BusinessCardCaptureFailedException(string errorMessageToDisplay, string message) : base(message)
        {
            ErrorMessageToDisplay = errorMessageToDisplay;
        }

        public BusinessCardCaptureFailedException(string errorMessageToDisplay, Exception innerException) : base("Failed to capture business card image.", innerException)
        {
            ErrorMessageToDisplay = errorMessageToDisplay;
        }
    }
}
