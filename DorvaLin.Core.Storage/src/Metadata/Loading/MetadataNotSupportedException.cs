/*
 * Marker exception without message, inner exception or additional state.
 */
using System;

namespace DorvaLin.Core.Storage.Metadata.Loading
{
    public class MetadataNotSupportedException : Exception
    {
        public MetadataNotSupportedException()
        {
        }
    }
}
