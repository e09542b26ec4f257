/*
 * Lists the link table entries of a source record, which is set in the path at construction. The
 * target type and GUID, attribute, direction and both roles are optional setters, each bound to
 * its own query parameter.
 */
using System;
using VelreRa.Extensions;
using LorleRix.DomainEntity;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{SourceObjectTypeName}/{SourceGuid}/link/list")]
    [QueryParameter("object-type", "{TargetObjectTypeName}")]
    [QueryParameter("gguid", "{TargetGuid}")]
    [QueryParameter("attribute", "{Attribute}")]
    [QueryParameter("link-direction", "{DirectionString}")]
    [QueryParameter("role1", "{SourceRole}")]
    [QueryParameter("role2", "{TargetRole}")]
    public class GetLinksRestCall : XrmRestCall<LinkTableObjectList>
    {
        public ObjectTypeName SourceObjectTypeName { get; }
        public GUID SourceGuid { get; }
        public ObjectTypeName TargetObjectTypeName { get; set; }
        public GUID TargetGuid { get; set; }
        public LinkTableDirection? Direction { get; set; }
        /// <summary>
        /// Stays null while Direction is unset. Otherwise the value is converted with the
        /// ToStringValue extension, not with the enum's ToString.
        /// </summary>
        public string DirectionString => Direction?.ToStringValue();
        public string Attribute { get; set; }
        /// <summary>
        /// Bound to role1 as the source side, while TargetRole below is bound to role2.
        /// </summary>
        public string SourceRole { get; set; }
        public string TargetRole { get; set; }

        public GetLinksRestCall(ObjectTypeName sourceObjectTypeName, GUID sourceGuid)
        {
            SourceObjectTypeName = sourceObjectTypeName;
            SourceGuid = sourceGuid;
        }
    }
}
