/*
 * Declares queuing a sync from a SyncConfig, checking IsRunning, awaiting completion, cancelling,
 * and a state-change event. The event's delegate is declared in this same file.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Common.Sync
{
    /// <summary>
    /// Schedules the syncs
    /// </summary>
    public interface ISynchronizationManager
    {
        Task QueueSync(SyncConfig config);

        bool IsRunning { get; }

        event SyncExecutionStateChangedEventHandler SyncStateChanged;
        Task WhenFinishedAsync();
        Task CancelSynchronization();
    }

    public delegate void SyncExecutionStateChangedEventHandler(object sender, SyncExecutionStateChangedEventArgs eventArgs);
}
