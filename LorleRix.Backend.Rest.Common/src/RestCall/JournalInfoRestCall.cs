/*
 * Requests journal information for a set of records of one type by POSTing a filter body. The body
 * is written as text, a "GGUID IN (...)" list of hexadecimal GUIDs plus a team filter from the
 * injected builder. It is then parsed into a JObject, on every read of PostBody. The constructor
 * deduplicates the GUIDs and snapshots them into a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VelreRa.Attributes;
using VelreRa.Http;
using VelreRa.Rest;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;
using LorleRix.Backend.Rest.Common.Util;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/{ObjectType}/journalinfo"),
     HttpHeader("Content-Type", "application/json"),
     HttpMethodPost("PostBody")]
    public class JournalInfoRestCall : XrmRestCall<JournalInfoList>
    {
        private readonly ITeamFilterStringBuilder _teamFilterStringBuilder;

        public string ObjectType { get; }

        public IEnumerable<GUID> Guids { get; }

        public JObject PostBody => GetPostBody();

        private JObject GetPostBody()
        {
            var bodyBuilder = new StringBuilder();
            // The keys are unquoted, which Newtonsoft's JObject.Parse accepts; two GUIDs give {
            // FILTER: "GGUID IN (hexA,hexB)",TEAMFILTER: "..."}, and an empty list gives "GGUID IN
            // ()".
            bodyBuilder.Append("{ FILTER: \"GGUID IN (");

            // Empty before the first GUID and a comma after it, so the list has no leading comma.
            var seperator = "";
            foreach (var guid in Guids)
            {
                bodyBuilder.Append(seperator);
                bodyBuilder.Append(guid.AsHexadecimal);
                seperator = ",";
            }

            bodyBuilder.Append(")\",");
            bodyBuilder.Append("TEAMFILTER: ");
            bodyBuilder.Append("\"");
            // The builder's text goes between quotes without escaping, so it must not contain an
            // unescaped double quote, or JObject.Parse throws.
            bodyBuilder.Append(_teamFilterStringBuilder.BuildTeamFilterString(null));
            bodyBuilder.Append("\"");
            bodyBuilder.Append("}");

            return JObject.Parse(bodyBuilder.ToString());
        }
        
        /// <param name="teamFilterStringBuilder">TeamFilter builder. </param>
        /// <param name="objectType">The object type name. </param>
        /// <param name="guids">The gguids of the items. Attention collection is deduped </param>
        public JournalInfoRestCall(ITeamFilterStringBuilder teamFilterStringBuilder, string objectType, IEnumerable<GUID> guids)
        {
            _teamFilterStringBuilder = teamFilterStringBuilder;
            ObjectType = objectType;
            // A null guids argument throws in Distinct.
            Guids = guids.Distinct().ToList();
        }
    }
}
