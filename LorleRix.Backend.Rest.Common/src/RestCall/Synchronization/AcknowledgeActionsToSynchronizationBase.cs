/*
 * Base for posting sync results as a JSON body with a three-minute timeout. The results are
 * grouped by their type into a dictionary, and that dictionary is the body named by the POST
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using VelreRa.Http;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Common.RestCall.Synchronization
{
    [HttpMethodPost("Results")]
    [HttpHeader("Content-Type", "application/json")]
    public abstract class AcknowledgeActionsToSynchronizationBase : XrmRestCall
    {
        protected AcknowledgeActionsToSynchronizationBase(ISyncId syncId, IEnumerable<SyncResult> results)
        {
            this.Id = syncId.Id;
            // For example, two results of one type and one of another give two keys, with lists of
            // two and one. Null results stay null.
            this.Results = results == null
                ? null
                : results.GroupBy(result => result.Type).ToDictionary(grouping => grouping.Key,
                    grouping => grouping.ToList());
        }

        public string Id { get; }

        public Dictionary<SyncResultType, List<SyncResult>> Results { get; }

        protected override HttpRequest CreateRequest()
        {
            HttpRequest httpRequest = base.CreateRequest();
            httpRequest.Timeout = TimeSpan.FromMinutes(3);

            return httpRequest;
        }
    }
}
