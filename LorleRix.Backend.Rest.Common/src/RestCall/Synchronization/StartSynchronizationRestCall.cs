/*
 * Starts the sync session named in the path, sending the lowercase sync type, the app version id
 * and the requested features as query values. It expects a SyncConfiguration back within three
 * minutes.
 */
using System;
using System.Linq;
using VelreRa.Attributes;
using VelreRa.Extensions;
using VelreRa.Http;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Common.RestCall.Synchronization
{
    [RestPath("/sync/start/{Id}")]
    [QueryParameter("type", "{Type}")]
    [QueryParameter("appVersionId", "{AppVersionId}")]
    [QueryParameter("features", "{SyncFeatures}")]
    public class StartSynchronizationRestCall : XrmRestCall<SyncConfiguration>
    {
        public StartSynchronizationRestCall(ISyncId syncId, SyncType syncType)
        {
            this.Id = syncId.Id;
            // Lowercasing the enum name gives the type query value.
            this.Type = syncType.ToString().ToLowerInvariant();
            this.AppVersionId = syncId.AppVersionId;

            // Without features, SyncFeatures stays null. Otherwise each feature's string value is
            // joined with commas, so two features a and b give a,b.
            if (syncId.Features != null && syncId.Features.Any())
            {
                var list = syncId.Features.Select(syncFeature => syncFeature.ToStringValue()).ToList();
                this.SyncFeatures = string.Join(",", list);
            }
        }

        public string Type { get; }

        public string Id { get; }

        public string AppVersionId { get; }

        public string SyncFeatures { get; }

        protected override HttpRequest CreateRequest()
        {
            HttpRequest httpRequest = base.CreateRequest();
            httpRequest.Timeout = TimeSpan.FromMinutes(3);

            return httpRequest;
        }
    }
}
