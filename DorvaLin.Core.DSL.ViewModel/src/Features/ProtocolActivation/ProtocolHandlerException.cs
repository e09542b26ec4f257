using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation
{
    /// <summary>
    /// Thrown by protocol handlers; the service catches it and shows a dialog.
    /// </summary>
    public class ProtocolHandlerException : Exception
    {
        public ProtocolHandlerException()
        {
        }

        public ProtocolHandlerException(string message) :base(message)
        {
        }

        public ProtocolHandlerException(string message, Exception innerException)
            :base(message, innerException)
        {
        }

        /// <summary>
        /// Gets or sets an optional custom error message to be presented in case of an exception. Otherwise
        /// a default error message will be shown.
        /// </summary>
        public string ErrorMessageToDisplay { get; set; }
      
    }
}
