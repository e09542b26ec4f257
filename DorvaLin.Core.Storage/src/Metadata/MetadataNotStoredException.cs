/*
 * Declares MetadataNotStoredException, a BackendException subtype with no members of its own.
 */
namespace DorvaLin.Core.Storage.Metadata {
    using LorleRix.Backend;

    public class MetadataNotStoredException : BackendException {

    }
}
