/*
 * Holds the result GUIDs for a search answer and writes them as JSON. The factories allow exactly
 * one GUID or none, and ToJson emits each one as a string under the "objectGguids" key, giving
 * {"objectGguids": []} when empty.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Search
{
    public class WebAppSearchResponse
    {
        /// <summary>
        /// Fixed at construction; only the two factories can supply it.
        /// </summary>
        internal readonly IEnumerable<GUID> Guids;

        public static WebAppSearchResponse CreateWithGuid(GUID resultGuid)
        {
            return new WebAppSearchResponse(new[] { resultGuid });
        }

        public static WebAppSearchResponse CreateEmpty()
        {
            return new WebAppSearchResponse(Enumerable.Empty<GUID>());
        }

        private WebAppSearchResponse(IEnumerable<GUID> resultGuids)
        {
            Guids = resultGuids;
        }

        public string ToJson()
        {
            return new JObject
            {
                ["objectGguids"] = new JArray(Guids.Select(guid => guid.ToString()))
            }.ToString();
        }
    }
}
