/*
 * Starts a sync session by posting the sync id object as a JSON body to /sync/start, with the sync
 * type as a lowercase type query value. It expects a SyncConfiguration back within three minutes.
 */
using System;
using VelreRa.Attributes;
using VelreRa.Http;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Common.RestCall.Synchronization
{
    [RestPath("/sync/start")]
    [HttpMethodPost("SyncId")]
    [QueryParameter("type", "{Type}")]
    [HttpHeader("Content-Type", "application/json")]
    public class InitializeSynchronizationRestCall : XrmRestCall<SyncConfiguration>
    {
        public InitializeSynchronizationRestCall(ISyncId syncId, SyncType syncType)
        {
            SyncId = syncId;
            // The enum name is lowercased, so a member named Full would be sent as full.
            Type = syncType.ToString().ToLowerInvariant();
        }

        public string Type { get; }

        public ISyncId SyncId { get; }

        protected override HttpRequest CreateRequest()
        {
            HttpRequest httpRequest = base.CreateRequest();
            httpRequest.Timeout = TimeSpan.FromMinutes(3);

            return httpRequest;
        }
    }
}
