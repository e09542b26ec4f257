/*
 * Base class for the operation and counter-operation acknowledgements. It keeps the sync id string
 * for the path and regroups the result list by result type into a dictionary that is posted as the
 * JSON body. It also raises the request timeout to three minutes.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Rest.Calls.Synchronization
{
    [HttpMethodPost(nameof(Results))]
    [HttpHeader("Content-Type", "application/json")]
    public abstract class AcknowledgeActionsToSynchronizationBase : XrmRestCall
    {
        protected AcknowledgeActionsToSynchronizationBase(ISyncId syncId, IEnumerable<SyncResult> results)
        {
            // syncId must not be null, because its Id is read directly.
            Id = syncId.Id;
            // Example: results of types A, B, A become {A: [first, third], B: [second]}, with each
            // list keeping its input order. A null list leaves Results null, and an empty list
            // gives an empty dictionary.
            Results = results != null
                ? results.GroupBy(result => result.Type)
                    .ToDictionary(grouping => grouping.Key, grouping => grouping.ToList())
                : null;
        }

        public string Id { get; }

        public Dictionary<SyncResultType, List<SyncResult>> Results { get; }

        protected override void OnHttpRequestCreated(HttpRequest httpRequest)
        {
            base.OnHttpRequestCreated(httpRequest);
            httpRequest.Timeout = System.TimeSpan.FromMinutes(3);
        }
    }
}
