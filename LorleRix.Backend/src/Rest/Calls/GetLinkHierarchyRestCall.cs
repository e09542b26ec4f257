/*
 * Fetches the link hierarchy of a record as a HierarchicalLinkParentList. The object type, GUID
 * and hierarchy id are all placed into the path, so each of them is needed for the request
 * address.
 */
using System;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Abruf der Hierarchie der Links eines Datensatzes
    /// </summary>
    [RestPath("type/{ObjectTypeName}/{Guid}/hierarchicallinks/{HierarchyId}")]
    public class GetLinkHierarchyRestCall : XrmRestCall<HierarchicalLinkParentList>
    {                
        public ObjectTypeName ObjectTypeName { get; }
        public GUID Guid { get; }
        public string HierarchyId { get; }

        /// <summary>
        /// All three values are fixed at construction and cannot be changed afterwards.
        /// </summary>
        public GetLinkHierarchyRestCall(ObjectTypeName objectTypeName, GUID guid, string hierarchyId)
        {
            ObjectTypeName = objectTypeName;
            Guid = guid;
            HierarchyId = hierarchyId;
        }
    }
}
