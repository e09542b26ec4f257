using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.LinkActivation
{
    /// <summary>
    /// Thrown by handlers or the service to route a link to the open-in-browser fallback instead of
    /// the error dialog.
    /// </summary>
    public class UnrecognizedActivationLinkException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnrecognizedActivationLinkException"/> class.
        /// </summary>
        public UnrecognizedActivationLinkException()
        {
        }
    }
}
