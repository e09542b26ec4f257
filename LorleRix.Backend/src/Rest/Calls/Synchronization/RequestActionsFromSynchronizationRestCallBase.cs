/*
 * Base class for fetching synchronization operations as a SyncOperationSet. It exposes the sync id
 * string and the page number as public properties and sets a three-minute timeout. No path or HTTP
 * method attribute is declared at this level.
 */
using System;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Calls.Synchronization
{
    public abstract class RequestActionsFromSynchronizationRestCallBase : XrmRestCall<SyncOperationSet>
    {
        protected RequestActionsFromSynchronizationRestCallBase(ISyncId syncId, int pageNumber)
        {
            Id = syncId.Id;
            PageNumber = pageNumber;
        }

        public string Id { get; }

        public int PageNumber { get; }

        protected override void OnHttpRequestCreated(HttpRequest httpRequest)
        {
            base.OnHttpRequestCreated(httpRequest);
            httpRequest.Timeout = TimeSpan.FromMinutes(3);
        }
    }
}
