/*
 * Posts local changes for a sync session as one JSON body under /sync/{Id}/changes, with a
 * three-minute timeout.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using VelreRa.Attributes;
using VelreRa.Http;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Common.RestCall.Synchronization
{
    [RestPath("/sync/{Id}/changes")]
    [HttpMethodPost("Body")]
    [HttpHeader("Content-Type", "application/json")]
    public class UploadChangesForSynchronizationSynchronizationRestCall : XrmRestCall
    {
        public UploadChangesForSynchronizationSynchronizationRestCall(ISyncId syncId, IEnumerable<SyncChangeBase> changeList)
        {
            Id = syncId.Id;
            Body = new JObject();
            // The whole change list is sent as a single page, so totalPages and page are both 1.
            // The changes are serialized into a JSON array by Json.NET.
            Body["totalPages"] = 1;
            Body["page"] = 1;
            Body["changes"] = JArray.FromObject(changeList);
        }

        public string Id { get; }
        public JObject Body { get; }

        protected override HttpRequest CreateRequest()
        {
            HttpRequest httpRequest = base.CreateRequest();
            httpRequest.Timeout = System.TimeSpan.FromMinutes(3);

            return httpRequest;
        }
    }
}
