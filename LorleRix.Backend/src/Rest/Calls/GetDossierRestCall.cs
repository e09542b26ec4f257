/*
 * Asks for the full dossier of one record by object type and gguid, placing both values into the
 * path. Paging, the search text and the object type restriction go into query parameters.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/{Gguid}/dossier/full")]
    [QueryParameter("entries-per-page", "{EntriesPerPage}")]
    [QueryParameter("page", "{Page}")]
    [QueryParameter("search", "{SearchTerm}")]
    [QueryParameter("object-types", "{ObjectTypesString}")]
    public class GetDossierRestCall : XrmRestCall<DossierDataObjectList>
    {
        private string ObjectType { get; }
        private string Gguid { get; }
        public IEnumerable<ObjectTypeName> ObjectTypes { get; set; }
        /// <summary>
        /// A null set of types gives an empty string. Otherwise the string forms of the types are
        /// joined with commas and no spaces, so two types become "first,second".
        /// </summary>
        private string ObjectTypesString => ObjectTypes == null ? string.Empty : string.Join(",", ObjectTypes);
        public int? EntriesPerPage { get; set; } = 100;
        public int Page { get; set; } = 1;
        public string SearchTerm { get; set; } = string.Empty;

        public GetDossierRestCall(string objectTypeName, string gguid)
        {
            ObjectType = objectTypeName;
            Gguid = gguid;
        }
    }
}
