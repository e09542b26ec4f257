namespace DorvaLin.Core.DSL.ViewModel.Service.CallerIdentification
{
    using System;

    /// <summary>
    /// The update failed for a call identifier cache
    /// </summary>
    public class CallerIdentificationUpdateException : Exception
    {
        /// <summary>
        /// Keeps the underlying failure as the inner exception, so its cause and stack trace
        /// survive.
        /// </summary>
        public CallerIdentificationUpdateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
