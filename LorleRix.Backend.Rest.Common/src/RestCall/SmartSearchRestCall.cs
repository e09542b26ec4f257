/*
 * Builds a paged search request. The search term, the object types as one comma-separated list,
 * the page index and the page size become query parameters, and the result is typed as
 * SmartSearchResult.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("smartsearch")]
    [QueryParameter("query", "{SearchTerm}")]
    [QueryParameter("object-types", "{ObjectTypesAsCommaSeparatedValues}")]
    [QueryParameter("page", "{PageIndex}")]
    [QueryParameter("entries-per-page", "{EntriesPerPage}")]
    public class SmartSearchRestCall : XrmRestCall<SmartSearchResult>
    {
        public SmartSearchRestCall(string searchTerm, IEnumerable<ObjectTypeName> objectTypeNames, int pageIndex = 1, int entriesPerPage = 50)
        {
            SearchTerm = searchTerm;
            // The type names are converted lazily, and a null input stays null so the query value
            // becomes empty.
            ObjectTypes = objectTypeNames != null
                ? objectTypeNames.Select(objectTypeName => (string)objectTypeName) : null;
            PageIndex = pageIndex;
            EntriesPerPage = entriesPerPage;
        }

        public string SearchTerm { get; set; }

        public int PageIndex { get; set; }

        public int EntriesPerPage { get; set; }

        public IEnumerable<string> ObjectTypes { get; set; }

        public string ObjectTypesAsCommaSeparatedValues
        {
            get
            {
                // For example, ADDRESS and DOCUMENT give ADDRESS,DOCUMENT, while null gives an
                // empty string.
                if (ObjectTypes != null)
                    return string.Join(",", ObjectTypes);
                return string.Empty;
            }
        }
    }
}
