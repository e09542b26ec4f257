using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A hierarchy of parent object types a record can be placed under (e.g. the primary link
    /// hierarchy).
    /// </summary>
    public class LinkHierarchyDescription
    {
        public string Id { get; }

        public ObjectTypeName[] ParentObjectTypeNames { get; }

        public ObjectTypeName[] RequiredParents { get; }

        public string TransitiveParentLinkAttribute { get; }

        public LinkHierarchyDescription(string id, IEnumerable<ObjectTypeName> parentObjectTypeNames, IEnumerable<ObjectTypeName> requiredParents, string transitiveParentLinkAttribute)
        {
            Id = id;
            ParentObjectTypeNames = parentObjectTypeNames?.ToArray() ?? new ObjectTypeName[0];
            RequiredParents = requiredParents?.ToArray() ?? new ObjectTypeName[0];
            TransitiveParentLinkAttribute = transitiveParentLinkAttribute;
        }
    }
}
