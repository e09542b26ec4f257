using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Watch
{
    /// <summary>
    /// Synchronizes the <see cref="Data.Model.Device">watch database</see> with the currently registered <see cref="Definition.WatchDefinition">watch definition</see>
    /// </summary>
    public interface IWatchContentSynchronizer
    {
        /// <summary>
        /// Cancellation is optional; null means the sync cannot be cancelled.
        /// </summary>
        Task SynchronizeAsync(bool forceFullSync = false, CancellationToken? cancellationToken = null);
    }
}
