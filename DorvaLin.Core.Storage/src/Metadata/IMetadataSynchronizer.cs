/*
 * Runs a metadata synchronization asynchronously and reports its outcome as a result object.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Metadata
{
    public interface IMetadataSynchronizer
    {
        Task<MetadataSynchronizationResult> SynchronizeAsync();
    }
}
