/*
 * Adds link-direction and role query parameters to the base link-creation call, all read from the
 * LinkTarget handed to the base constructor.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [QueryParameter("link-direction", "{LinkDirection}"),
     QueryParameter("role1", "{Role1}"),
     QueryParameter("role2", "{Role2}")]
    public class OpenCreateLinkRestCall : CreateLinkRestCallBase
    {
        public string LinkDirection => LinkTarget.LinkDirection;
        public string Role1 => LinkTarget.Role1;
        public string Role2 => LinkTarget.Role2;
        
        public OpenCreateLinkRestCall(ObjectTypeName sourceObjectTypeName, GUID sourceGguid, LinkTarget linkTarget) : base(linkTarget)
        {
            SourceObjectTypeName = sourceObjectTypeName;
            SourceGguid = sourceGguid;
            // The base constructor has run before this body, and LinkTarget is read here to copy
            // the target's type name and GUID.
            TargetObjectTypeName = LinkTarget.ObjectTypeName;
            TargetGguid = LinkTarget.Guid;
        }
    }
}
