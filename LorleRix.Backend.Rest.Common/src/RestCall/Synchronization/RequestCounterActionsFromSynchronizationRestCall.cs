/*
 * Differs from the operations request only in its route, which targets counteroperations, while
 * the sync id and page number go to the shared base.
 */
using VelreRa.Attributes;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Common.RestCall.Synchronization
{
    [RestPath("/sync/{Id}/counteroperations/{PageNumber}")]
    public class RequestCounterActionsFromSynchronizationRestCall : RequestActionsFromSynchronizationRestCallBase
    {
        public RequestCounterActionsFromSynchronizationRestCall(ISyncId syncId, int pageNumber) : base(syncId, pageNumber) { }
    }
}
