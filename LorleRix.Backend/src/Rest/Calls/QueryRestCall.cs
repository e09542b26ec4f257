/*
 * Sends a query string as the JSON body {"query": Query} by POST to the query path, with paging
 * and the private foreign record setting as URL parameters. The parameter values come from Page,
 * EntriesPerPage and IncludePrivateForeignRecords through the placeholders in the attributes.
 */
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("query")]
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]
    [QueryParameter("entries-per-page", "{EntriesPerPage}")]
    [QueryParameter("page", "{Page}")]
    [QueryParameter("include-private-foreignrecords", "{IncludePrivateForeignRecords}")]
    public class QueryRestCall : XrmRestCall<DataObjectList>
    {
        public string Query { get; set; }

        public int Page { get; set; } = 1;

        public int EntriesPerPage { get; set; } = 100;

        public bool ExcludePrivateForeignRecords { get; set; } = false;

        /// <summary>
        /// Yields "false" when ExcludePrivateForeignRecords is true, and an empty string otherwise.
        /// </summary>
        public string IncludePrivateForeignRecords
        {
            get
            {
                return ExcludePrivateForeignRecords ? "false" : string.Empty;
            }
        }

        /// <summary>
        /// Rebuilt on each read, so a Query set after construction is still sent.
        /// </summary>
        public JObject PostBody => this.CreateQueryObject();

        private JObject CreateQueryObject()
        {
            return new JObject { { "query", Query } };
        }
    }
}
