using System;

namespace DorvaLin.Core.DSL.ViewModel.Service.ImageScaling
{
    /// <summary>
    /// Custom exception type for the image manipulation service.
    /// </summary>
    public class ImageManipulationException :  Exception
    {
        /// <summary>
        /// Default ctor
        /// </summary>
        public ImageManipulationException() : base()
        {
        }

        /// <summary>
        /// Ctor overload
        /// </summary>
        /// <param name="message">The exception's message</param>
        public ImageManipulationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Ctor overload
        /// </summary>
        /// <param name="message">The exception's message</param>
        /// <param name="innerException">The exception that occurred while doing the image manipulation.</param>
        public ImageManipulationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
