/*
 * Requests journal information for records of one type by posting a filter to
 * type/{ObjectType}/journalinfo. The body is built as text, a GGUID IN filter over the distinct
 * GUIDs in hexadecimal plus a team filter, and is then parsed into a JObject.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using VelreRa.Extensions;
using LorleRix.Backend.Rest.Attributes;
using Newtonsoft.Json;
using LorleRix.Backend.Http;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/journalinfo")]
    [HttpHeader("Content-Type", "application/json")]
    [HttpMethodPost("PostBody")]
    public class JournalInfoRestCall : Calls.Base.XrmRestCall<JournalInfoList>
    {
        private readonly ITeamFilterSerializer _teamFilterSerializer;

        public string ObjectType { get; }

        public IEnumerable<GUID> Guids { get; }

        public JObject PostBody => GetPostBody();

        /// <summary>
        /// Two GUIDs give { FILTER: "GGUID IN (h1,h2)", TEAMFILTER: "t" }. The keys are unquoted,
        /// which JObject.Parse accepts. With no GUIDs the filter becomes GGUID IN ().
        /// </summary>
        private JObject GetPostBody()
        {
            StringBuilder postBody = new StringBuilder();
            postBody.Append("{ FILTER: \"GGUID IN (");

            string separator = "";
            foreach(var guid in Guids)
            {
                postBody.Append(separator);
                postBody.Append(guid.AsHexadecimal);
                separator = ",";
            }

            postBody.Append(")\",");
            postBody.Append("TEAMFILTER: ");

            postBody.Append("\"");
            postBody.Append(_teamFilterSerializer.Serialize(null));
            postBody.Append("\"");


            postBody.Append("}");

            return JObject.Parse(postBody.ToString());
        }

        public JournalInfoRestCall(ITeamFilterSerializer teamFilterSerializer, string objectType, IEnumerable<GUID> guids)
        {
            _teamFilterSerializer = teamFilterSerializer;
            ObjectType = objectType;
            // Duplicates are removed and the list is fixed once, so every body built from it lists
            // the same GUIDs.
            Guids = guids.Distinct().ToList();
        }
    }
}
