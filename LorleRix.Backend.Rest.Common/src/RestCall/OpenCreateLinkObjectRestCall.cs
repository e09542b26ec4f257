/*
 * Creates a link between two records with a POST to the source record's dossier path, passing the
 * target, attribute, direction and roles as query parameters. Every parameter is read from the
 * stored link when the request is built. The two role parameters are null unless the constructor
 * flag allows link creation with roles.
 */
using VelreRa.Attributes;
using VelreRa.Extensions;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/type/{SourceReference}/dossier"),
     HttpMethodPost,
     HttpHeader("Content-Type", "application/json; charset=UTF-8"),
     QueryParameter("gguid2", "{TargetGuid}"),
     QueryParameter("object-type2", "{TargetObjectTypeName}"),
     QueryParameter("attribute", "{Attribute}"),
     QueryParameter("link-direction", "{LinkDirection}"),
     QueryParameter("role1", "{SourceRole}"),
     QueryParameter("role2", "{TargetRole}")]
    public class OpenCreateLinkObjectRestCall : XrmRestCall
    {
        // Link is needed as a field rather than copying all its members into local fields, because the zaldetor-client
        // needs access to the associated link to set it as response. (Weird zaldetor-client behavior.)
        private readonly LinkObject _link;
        private readonly bool _supportsLinkCreationWithRoles;

        /// <summary>
        /// Example: a source side of type "Address" with GUID "G1" gives "Address/G1", so the path
        /// becomes /type/Address/G1/dossier.
        /// </summary>
        public string SourceReference => GetReference(_link.Source);

        public string TargetGuid => _link.Target.Guid;

        public string TargetObjectTypeName => _link.Target.ObjectTypeName;

        public string Attribute => _link.Attribute;

        /// <summary>
        /// The link's direction is turned into its query text by the ToStringValue extension.
        /// </summary>
        public string LinkDirection => _link.Direction.ToStringValue();

        public string SourceRole => _supportsLinkCreationWithRoles ? _link.Source.Role : null;

        public string TargetRole => _supportsLinkCreationWithRoles ? _link.Target.Role : null;

        public OpenCreateLinkObjectRestCall(LinkObject link, bool supportsLinkCreationWithRoles)
        {
            _link = link;
            _supportsLinkCreationWithRoles = supportsLinkCreationWithRoles;
        }

        private string GetReference(LinkObject.Side side)
        {
            return $"{side.ObjectTypeName}/{side.Guid}";
        }
    }
}
