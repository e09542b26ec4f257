/*
 * Requests one page of a synchronization's counter operations; it differs from the operations call
 * only in its "counteroperations" path segment, sharing base and arguments.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Calls.Synchronization
{
    [RestPath("sync/{Id}/counteroperations/{PageNumber}")]
    public class RequestCounterActionsFromSynchronizationRestCall
        : RequestActionsFromSynchronizationRestCallBase
    {
        public RequestCounterActionsFromSynchronizationRestCall(ISyncId syncId, int pageNumber)
            : base(syncId, pageNumber)
        {
        }
    }
}
