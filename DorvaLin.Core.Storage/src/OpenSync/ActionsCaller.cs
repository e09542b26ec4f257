/*
 * Two IOperationCaller implementations that differ only in which pair of backend calls they
 * forward to: one pair for actions, the other for counter actions. Each method passes its
 * arguments unchanged to IOnlineBackend and returns that task without awaiting it. Errors and
 * cancellation therefore surface only when the caller awaits.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync
{
    /// <summary>
    /// Fetches the server's actions for a sync run page by page and acknowledges their results.
    /// </summary>
    public sealed class ActionsCaller : IOperationCaller
    {
        private readonly IOnlineBackend _onlineBackend;

        public ActionsCaller(IOnlineBackend onlineBackend)
        {
            _onlineBackend = onlineBackend;
        }

        /// <summary>
        /// The page number is passed through as given; this class keeps no paging state.
        /// </summary>
        public Task<SyncOperationSet> RequestOperationsFor(ISyncId syncIdentifier, int page, CancellationToken? cancellationToken)
        {
            return _onlineBackend.RequestActionsFromSynchronization(syncIdentifier, page, cancellationToken);
        }

        /// <summary>
        /// The results are sent as given, with no filtering or batching.
        /// </summary>
        public Task AcknowledgeOperations(ISyncId syncIdentifier, IEnumerable<SyncResult> syncResults, CancellationToken? cancellationToken)
        {
            return _onlineBackend.AcknowledgeActionsToSynchronization(syncIdentifier, syncResults, cancellationToken);
        }
    }

    /// <summary>
    /// Fetches the server's counter actions (the answers to the uploaded local changes) page by
    /// page and acknowledges their results.
    /// </summary>
    public sealed class CounterActionsCaller : IOperationCaller
    {
        private readonly IOnlineBackend _onlineBackend;

        public CounterActionsCaller(IOnlineBackend onlineBackend)
        {
            _onlineBackend = onlineBackend;
        }

        public Task<SyncOperationSet> RequestOperationsFor(ISyncId syncIdentifier, int page, CancellationToken? cancellationToken)
        {
            // This uses the same paging contract as the actions caller, against the counter-action
            // endpoint.
            return _onlineBackend.RequestCounterActionsFromSynchronization(syncIdentifier, page, cancellationToken);
        }

        public Task AcknowledgeOperations(ISyncId syncIdentifier, IEnumerable<SyncResult> syncResults, CancellationToken? cancellationToken)
        {
            return _onlineBackend.AcknowledgeCounterActionsToSynchronization(syncIdentifier, syncResults, cancellationToken);
        }
    }
}
