/*
 * Posts the results of executed counter-operations to the counteroperation results resource of the
 * sync session named by Id, reusing its base's grouping and timeout.
 */
using System.Collections.Generic;
using VelreRa.Attributes;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Common.RestCall.Synchronization
{
    [RestPath("/sync/{Id}/counteroperation/results")]
    public class AcknowledgeCounterActionsToSynchronization : AcknowledgeActionsToSynchronizationBase
    {
        public AcknowledgeCounterActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results)
            : base(syncId, results)
        {
        }    
    }
}
