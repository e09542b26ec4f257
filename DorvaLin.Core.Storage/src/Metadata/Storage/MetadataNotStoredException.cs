/*
 * Declares a BackendException subtype that adds no members of its own.
 */
using LorleRix.Backend;

namespace DorvaLin.Core.Storage.Metadata.Storage
{
    public class MetadataNotStoredException: BackendException
    {
    }
}
