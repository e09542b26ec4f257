/*
 * Requests one page of sync operations for a sync identifier, and acknowledges operations by
 * sending sync results; both calls take an optional cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync
{
    public interface IOperationCaller
    {
        Task<SyncOperationSet> RequestOperationsFor(ISyncId syncIdentifier, int page, CancellationToken? cancellationToken);

        Task AcknowledgeOperations(ISyncId syncIdentifier, IEnumerable<SyncResult> syncResults, CancellationToken? cancellationToken);
    }
}
