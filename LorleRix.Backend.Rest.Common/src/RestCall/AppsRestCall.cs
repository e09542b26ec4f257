/*
 * Builds the POST request for the full app list. The JSON body stays an empty object unless a
 * non-empty whitelist of app names is passed, in which case the body carries that list under
 * "whitelist".
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using VelreRa.Rest;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpHeader("Content-Type", "application/json")]
    [HttpMethodPost(nameof(PostBody))]
    [RestPath("apps/full")]
    public class AppsRestCall : XrmRestCall<AppsJson>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
        public JObject PostBody { get; } = new JObject();

        public AppsRestCall(IEnumerable<string> whitelistedApps)
        {
            // ToList enumerates the input once, so Any and the JArray below see the same items. A
            // null input gives null and leaves the body as an empty object.
            var enumerable = whitelistedApps?.ToList();
            if (enumerable != null)
            {
                if (enumerable.Any())
                {
                    PostBody["whitelist"] = new JArray(enumerable);
                }
            }
        }
    }
}
