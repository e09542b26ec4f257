/*
 * Requests sync/start/{Id} and expects a SyncConfiguration back. The query values are the sync
 * type, app version, enabled features, dossier timestamp and dossier record types. The constructor
 * flattens all of these from the sync id into strings, and leaves the feature and dossier-type
 * strings null when there is nothing to send.
 */
using System;
using System.Linq;
using VelreRa.Extensions;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Calls.Synchronization
{
    [RestPath("sync/start/{Id}")]
    [QueryParameter("type", "{" + nameof(Type) + "}")]
    [QueryParameter("appVersionId", "{" + nameof(AppVersionId) + "}")]
    [QueryParameter("features", "{" + nameof(SyncFeatures) + "}")]
    [QueryParameter("dossierLastUpdate", "{" + nameof(DossierLastUpdate) + "}")]
    [QueryParameter("dossierRecordTypes", "{" + nameof(DossierObjectTypes) + "}")]
    public class StartSynchronizationRestCall : XrmRestCall<SyncConfiguration>
    {
        public StartSynchronizationRestCall(ISyncId syncId, SyncType syncType)
        {            
            Id = syncId.Id;
            // Lower-cased with invariant culture so the query value does not depend on the device
            // locale.
            Type = syncType.ToString().ToLowerInvariant();
            AppVersionId = syncId.AppVersionId;            
            DossierLastUpdate = syncId.DossierLastUpdate;
            // Each feature is converted with ToStringValue and the results are comma-joined. For
            // two features whose string values are a and b this gives "a,b". A null or empty
            // collection leaves SyncFeatures null.
            if (syncId.Features != null && syncId.Features.Any())
            {
                var featureStringNames = syncId.Features.Select(syncFeature => syncFeature.ToStringValue()).ToList();
                SyncFeatures = string.Join(",", featureStringNames);
            }
            // The null-conditional comparison treats a null collection like an empty one, and both
            // leave DossierObjectTypes null. Otherwise the entries are joined as their text forms,
            // so types x and y give "x,y".
            if (syncId.DossierObjectTypes?.Any() == true)
            {
                DossierObjectTypes = string.Join(",", syncId.DossierObjectTypes);
            }
        }
        
        public string Type { get; }        

        public string Id { get; }

        public string AppVersionId { get; }        

        public string SyncFeatures { get; }

        public string DossierLastUpdate { get; }

        public string DossierObjectTypes { get; }

        /// <summary>
        /// Uses the same three-minute timeout as the other synchronization calls.
        /// </summary>
        protected override void OnHttpRequestCreated(Http.HttpRequest httpRequest)
        {
            base.OnHttpRequestCreated(httpRequest);
            httpRequest.Timeout = TimeSpan.FromMinutes(3);
        }
    }
}
