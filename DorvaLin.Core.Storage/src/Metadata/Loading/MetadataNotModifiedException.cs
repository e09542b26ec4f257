/*
 * Marker exception with only a parameterless constructor and no extra data.
 */
using System;

namespace DorvaLin.Core.Storage.Metadata.Loading
{
    public class MetadataNotModifiedException : Exception
    {
        public MetadataNotModifiedException()
        {
        }
    }
}
