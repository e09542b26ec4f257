/*
 * Works like the operation acknowledgement but targets sync/{Id}/counteroperation/results. The
 * constructor only forwards to the base class, which groups the results and sets the timeout.
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Calls.Synchronization
{
    [RestPath("sync/{Id}/counteroperation/results")]
    public class AcknowledgeCounterActionsToSynchronization : AcknowledgeActionsToSynchronizationBase
    {
        public AcknowledgeCounterActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results)
            : base(syncId, results)
        {
        }
    }
}
