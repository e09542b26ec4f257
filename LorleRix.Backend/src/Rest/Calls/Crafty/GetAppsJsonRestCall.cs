using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using VelreRa.Extensions;

using System.Linq;

namespace LorleRix.Backend.Rest.Calls.Crafty
{
    /// <summary>
    /// Request Crafty apps description.
    /// </summary>
    [RestPath("apps/full")]
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]
    public class GetAppsJsonRestCall : XrmRestCall<CraftyAppsJson>, IETagRestCall
    {
        /// <summary>
        /// Post body of request containing whitelisted apps and target clients.
        /// </summary>
        public JObject PostBody { get; } = new JObject();

        /// <summary>
        /// Initializes a new instance of the <see cref="GetAppsJsonRestCall"/> class.
        /// </summary>
        /// <param name="whitelistedApps">Client's explicitly supported Crafty App IDs. </param>
        /// <param name="targetClients">Client's target device types.</param>
        public GetAppsJsonRestCall(IEnumerable<string> whitelistedApps, IEnumerable<TargetClient> targetClients)
        {
            // A null or empty whitelist or client list leaves its key out, so the body may be an
            // empty object.
            var whitelist = whitelistedApps?.ToList();

            if (whitelist != null && whitelist.Any())
            {
                PostBody["whitelist"] = new JArray(whitelist);
            }

            var clients = targetClients?.ToList();

            if (clients != null && clients.Any())
            {
                // Target clients are sent in their string form.
                PostBody["targetClients"] = new JArray(clients.Select(targetClient => targetClient.ToStringValue()));
            }
        }

        /// <summary>
        /// When set, this value is sent so an unchanged app set can be recognised.
        /// </summary>
        public string IfNoneMatchEtag { get; set; }
    }
}
