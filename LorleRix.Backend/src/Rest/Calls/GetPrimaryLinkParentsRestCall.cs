/*
 * Fetches the primary parent links of a record as a HierarchicalLinkParentList, with the object
 * type and GUID placed into the path.
 */
using System;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Ruft die primären Eltern-Links eines Datensatzes ab.
    /// </summary>
    [RestPath("type/{ObjectTypeName}/{Guid}/primarylinkparents")]
    public class GetPrimaryLinkParentsRestCall : XrmRestCall<HierarchicalLinkParentList>
    {
        /// <summary>
        /// Both values are private and read only, set once by the constructor.
        /// </summary>
        private ObjectTypeName ObjectTypeName { get; }
        private GUID Guid { get; }

        public GetPrimaryLinkParentsRestCall(ObjectTypeName objectTypeName, GUID guid)
        {
            ObjectTypeName = objectTypeName;
            Guid = guid;
        }
    }
}
