using System;

namespace DorvaLin.Core.Storage.Metadata
{
    /// <summary>
    /// Provides a wrapper exception to handle the use case where a storage implementation is thrown when synchronizing metadata.
    /// </summary>
    public class MetadataUnavailableException: Exception
    {
        private const string MESSAGE = "The requested metadata is not available.";

        /// <summary>
        /// Used when no underlying cause exists, for example when nothing was returned.
        /// </summary>
        public MetadataUnavailableException() :
            base(MESSAGE)
        {
        }

        /// <summary>
        /// Keeps the storage failure as the inner exception while callers see the same fixed
        /// message.
        /// </summary>
        public MetadataUnavailableException(Exception exception) :
            base(MESSAGE, exception)
        {
        }
    }
}
