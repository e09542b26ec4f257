/*
 * Runs a paged smart search by GET-style URL parameters: the search term, a comma-separated list
 * of object types, the page index and the page size. The object type names are turned into strings
 * in the constructor, and they are joined only when the parameter is read.
 */
using System.Collections.Generic;
using System.Linq;
using IO = System.IO;
using Newtonsoft.Json;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("smartsearch")]
    [QueryParameter("query", "{SearchTerm}")]
    [QueryParameter("object-types", "{ObjectTypesAsCommaSeparatedValues}")]
    [QueryParameter("page", "{PageIndex}")]
    [QueryParameter("entries-per-page", "{EntriesPerPage}")]
    public class SmartSearchRestCall : XrmRestCall<SmartSearchResult>
    {
        public string SearchTerm { get; set; }

        public int PageIndex { get; set; }

        public int EntriesPerPage { get; set; }

        public IEnumerable<string> ObjectTypes { get; set; }

        /// <summary>
        /// Joins the types with commas, so ["ADDRESS","DOCUMENT"] gives "ADDRESS,DOCUMENT". Null
        /// types give an empty string.
        /// </summary>
        public string ObjectTypesAsCommaSeparatedValues
        {
            get
            {
                return ObjectTypes != null ? string.Join(",", ObjectTypes) : string.Empty;
            }
        }

        /// <summary>
        /// Defaults are page 1 with 50 entries per page.
        /// </summary>
        public SmartSearchRestCall(string searchTerm, IEnumerable<ObjectTypeName> objectTypeNames, int pageIndex = 1, int entriesPerPage = 50)
        {
            this.SearchTerm = searchTerm;
            // The Select is lazy, so each read of ObjectTypesAsCommaSeparatedValues enumerates
            // objectTypeNames again.
            this.ObjectTypes = objectTypeNames != null ? objectTypeNames.Select(objectTypeName => (string)objectTypeName) : null;
            this.PageIndex = pageIndex;
            this.EntriesPerPage = entriesPerPage;
        }
    }
}
