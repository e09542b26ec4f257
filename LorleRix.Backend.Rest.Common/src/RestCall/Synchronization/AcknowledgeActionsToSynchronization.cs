/*
 * Posts the results of executed sync operations to the operation results resource of the sync
 * session named by Id.
 */
using System.Collections.Generic;
using VelreRa.Attributes;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Common.RestCall.Synchronization
{
    [RestPath("/sync/{Id}/operation/results")]
    public class AcknowledgeActionsToSynchronization : AcknowledgeActionsToSynchronizationBase
    {
        public AcknowledgeActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results) : base(syncId, results)
        {
        }
    }
}
