/*
 * Fetches object type metadata as an ObjectTypeMetadataCollection, with an optional ETag value, a
 * comma-joined list of object types and an include-treesuggests flag tied to IncludeTreeSuggests.
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("metadata")]
    [QueryParameter("object-types", "{ObjectTypeNamesAsList}")]
    [QueryFlag("include-treesuggests", nameof(IncludeTreeSuggests))]
    public class GetMetadataRestCall :  XrmRestCall<ObjectTypeMetadataCollection>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
        public bool IncludeTreeSuggests { get; set; }
        public IEnumerable<ObjectTypeName> ObjectTypeNames { get; set; }
        /// <summary>
        /// A null set of types gives an empty string, and otherwise the types are joined with
        /// commas and no spaces.
        /// </summary>
        public string ObjectTypeNamesAsList => ObjectTypeNames == null ? string.Empty : string.Join(",", ObjectTypeNames);
    }
}
