using System;

namespace DorvaLin.Core.Storage.Metadata.Loading
{
    /// <summary>
    /// Thrown when a Mobile App can not be loaded
    /// </summary>
    public class MetadataLoadingException : System.Exception
    {
        /// <summary>
        /// Only constructor, so every throw passes a message and causing exception.
        /// </summary>
        public MetadataLoadingException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
