/*
 * Gives the three outcomes of a loader refresh: updated, not updated, or deleted.
 */
namespace DorvaLin.Core.Storage.Metadata.Loading
{
    enum MetadataLoaderRefreshResultType
    {
        Updated,
        NotUpdated,
        Deleted
    }
}
