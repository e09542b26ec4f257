/*
 * Uploads local changes for a synchronization by posting a JSON object to sync/{Id}/changes. The
 * constructor builds the body once: the whole change list goes into one changes array, and page
 * and totalPages are both fixed at 1, so every change is sent in a single page.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Calls.Synchronization
{
    [RestPath("sync/{Id}/changes")]
    [HttpMethodPost(nameof(Body))]
    [HttpHeader("Content-Type", "application/json")]
    public class UploadChangesForSynchronizationSynchronizationRestCall : XrmRestCall
    {
        public UploadChangesForSynchronizationSynchronizationRestCall(ISyncId syncId, IEnumerable<SyncChangeBase> changeList)
        {
            Id = syncId.Id;
            
            Body = new JObject();
            Body["totalPages"] = 1;
            Body["page"] = 1;
            // Serialized through JArray.FromObject with default serializer settings. An empty list
            // yields an empty array.
            Body["changes"] = JArray.FromObject(changeList);
        }

        public string Id { get; }

        public JObject Body { get; }

        protected override void OnHttpRequestCreated(HttpRequest httpRequest)
        {
            base.OnHttpRequestCreated(httpRequest);
            httpRequest.Timeout = System.TimeSpan.FromMinutes(3);
        }
    }    
}
