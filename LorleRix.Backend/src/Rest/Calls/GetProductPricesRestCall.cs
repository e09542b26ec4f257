/*
 * Fetches the prices of one product as a DataObjectList for interface v7.0, with the product GUID
 * in the path.
 */
using System;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Rest Call um die Preise eines Produktes abzurufen.
    /// </summary>
    [RestPath("type/BSPRODUCT/{Guid}/price/list")]
    [RestServerInterfaceVersion("v7.0")]
    [QueryParameter("entries-per-page", "{EntriesPerPage}")]
    [QueryParameter("page", "{Page}")]
    public class GetProductPricesRestCall : XrmRestCall<DataObjectList>
    {
        public GUID Guid { get; }
        public int Page { get; set; }
        public int EntriesPerPage { get; set; }

        /// <summary>
        /// Page and entries per page must be given here, because unlike the dossier calls this
        /// class has no default values for them.
        /// </summary>
        public GetProductPricesRestCall(GUID guid, int page, int entriesPerPage)
        {
            Guid = guid;
            Page = page;
            EntriesPerPage = entriesPerPage;           
        }
    }
}
