/*
 * Declares the metadata request for server interface v8.0 as its own class, not derived from the
 * older metadata call. It repeats the same path, the object-types parameter, the tree suggest flag
 * and the ETag property.
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Metadata-RestCall ab 8.0 für XrmServer ab 8.0.
    /// Neu: Konfigurierbare Felder
    /// </summary>
    [RestServerInterfaceVersion("v8.0")]
    [RestPath("metadata")]
    [QueryParameter("object-types", "{ObjectTypeNamesAsList}")]
    [QueryFlag("include-treesuggests", nameof(IncludeTreeSuggests))]
    public class GetMetadataV8RestCall : XrmRestCall<ObjectTypeMetadataCollection>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
        public bool IncludeTreeSuggests { get; set; }
        public IEnumerable<ObjectTypeName> ObjectTypeNames { get; set; }
        /// <summary>
        /// Builds the same comma-joined type list as the older call, so a null collection gives an
        /// empty string.
        /// </summary>
        public string ObjectTypeNamesAsList => ObjectTypeNames == null ? string.Empty : string.Join(",", ObjectTypeNames);
    }
}
