/*
 * Requests one page of a synchronization's operations; the constructor only passes the sync id and
 * page number to the shared base.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Calls.Synchronization
{
    [RestPath("sync/{Id}/operations/{PageNumber}")]
    public class RequestActionsFromSynchronizationRestCall
        : RequestActionsFromSynchronizationRestCallBase
    {
        public RequestActionsFromSynchronizationRestCall(ISyncId syncId, int pageNumber)
            : base(syncId, pageNumber)
        {
        }
    }
}
