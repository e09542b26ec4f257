/*
 * Pages through the products available for opportunities, with an optional search term, team
 * filter and ordering.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/gwopportunity/availableproducts")]
    [QueryParameter("search", "{SearchTerm}")]
    [QueryParameter("entries-per-page", "{EntriesPerPage}")]
    [QueryParameter("team-filter", "{TeamFilterString}")]
    [QueryParameter("page", "{Page}")]
    [QueryParameter("order-by", "{OrderBy}")]
    public sealed class GwGetProductCatalogRestCall : XrmRestCall<DataObjectList>
    {
        public string SearchTerm { get; set; }
        /// <summary>
        /// Defaults to 100 entries on page 1 unless the caller overrides them.
        /// </summary>
        public int EntriesPerPage { get; set; } = 100;
        public string TeamFilterString { get; set; }
        public int Page { get; set; } = 1;
        public string OrderBy { get; set; }
    }
}
