/*
 * Acknowledges synchronization operation results at sync/{Id}/operation/results. The constructor
 * only forwards to the base class, which groups the results by type and sets the timeout.
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Calls.Synchronization
{
    [RestPath("sync/{Id}/operation/results")]
    public class AcknowledgeActionsToSynchronization : AcknowledgeActionsToSynchronizationBase
    {
        public AcknowledgeActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results)
            : base(syncId, results)
        {
        }
    }
}
