/*
 * Describes a request for one page of a synchronization's operations, where the constructor passes
 * the sync id and page number to the shared base.
 */
using VelreRa.Attributes;
using LorleRix.DomainEntity.Synchronization;
using VelreRa;
using Newtonsoft.Json;

namespace LorleRix.Backend.Rest.Common.RestCall.Synchronization
{
    [RestPath("/sync/{Id}/operations/{PageNumber}")]
    public class RequestActionsFromSynchronizationRestCall : RequestActionsFromSynchronizationRestCallBase
    {
        public RequestActionsFromSynchronizationRestCall(ISyncId syncId, int pageNumber) : base(syncId,pageNumber) {}
    }
}
