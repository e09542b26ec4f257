/*
 * Searches the available products of the gwopportunity type page by page. Every value is a
 * caller-set property sent as a query parameter, defaulting to page 1 with 100 entries.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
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

    public int EntriesPerPage { get; set; } = 100;

    /// <summary>
    /// The team filter is passed through exactly as the caller gives it; no builder is involved
    /// here.
    /// </summary>
    public string TeamFilterString { get; set; }

    public int Page { get; set; } = 1;

    public string OrderBy { get; set; }
  }
}
