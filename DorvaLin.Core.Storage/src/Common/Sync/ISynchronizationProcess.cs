using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Common.Sync
{
    /// <summary>
    /// Builds the synchronization pipeline and provides the final synchronization step and result
    /// </summary>
    public interface ISynchronizationProcess
    {
        /// <summary>
        /// Defaults to SyncType.Delta combined with SyncType.Incremental. Returns a bool result,
        /// and a null token means the sync is not cancellable.
        /// </summary>
        Task<bool> Sync(SyncType syncType = SyncType.Delta | SyncType.Incremental, CancellationToken? cancellationToken = null);
    }
}
