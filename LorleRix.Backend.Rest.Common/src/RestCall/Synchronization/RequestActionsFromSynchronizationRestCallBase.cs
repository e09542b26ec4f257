/*
 * Base for fetching sync operations for the session named by Id, typed as SyncOperationSet, with a
 * three-minute timeout. It declares no path of its own, and Id and PageNumber are kept for derived
 * calls to use.
 */
using System;
using VelreRa.Http;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Common.RestCall.Synchronization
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

        protected override HttpRequest CreateRequest()
        {
            HttpRequest httpRequest = base.CreateRequest();
            httpRequest.Timeout = TimeSpan.FromMinutes(3);

            return httpRequest;
        }
    }
}
