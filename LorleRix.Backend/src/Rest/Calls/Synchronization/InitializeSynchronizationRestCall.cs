/*
 * Starts a synchronization by posting the whole sync id object as JSON to sync/start, with the
 * sync type as the type query value. It expects a SyncConfiguration back and allows three minutes.
 */
using System;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Calls.Synchronization
{
    [RestPath("sync/start")]
    [HttpMethodPost(nameof(SyncId))]
    [QueryParameter("type", "{" + nameof(Type) + "}")]
    [HttpHeader("Content-Type", "application/json")]
    public class InitializeSynchronizationRestCall : XrmRestCall<SyncConfiguration>
    {
        public InitializeSynchronizationRestCall(ISyncId syncId, SyncType syncType)
        {            
            SyncId = syncId;
            // The enum name is lower-cased with invariant culture, so a member named FullSync
            // would be sent as fullsync whatever the device locale.
            Type = syncType.ToString().ToLowerInvariant();
        }
        
        public string Type { get; }             

        public ISyncId SyncId { get; }

        protected override void OnHttpRequestCreated(Http.HttpRequest httpRequest)
        {
            base.OnHttpRequestCreated(httpRequest);
            httpRequest.Timeout = TimeSpan.FromMinutes(3);
        }
    }
}
