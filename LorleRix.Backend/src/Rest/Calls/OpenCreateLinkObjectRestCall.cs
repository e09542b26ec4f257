/*
 * Creates a link between two records with a POST to type/{source type}/{source GUID}/dossier,
 * passing the target, attribute, direction and roles as query parameters. Each value is read from
 * the wrapped LinkObject whenever it is requested. Roles are given only when the server supports
 * link creation with roles.
 */
using VelreRa.Extensions;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [HttpMethodPost]
    [RestPath("type/{SourceReference}/dossier")]
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    [QueryParameter("gguid2", "{TargetGuid}")]
    [QueryParameter("object-type2", "{TargetObjectTypeName}")]
    [QueryParameter("attribute", "{Attribute}")]
    [QueryParameter("link-direction", "{LinkDirection}")]
    [QueryParameter("role1", "{SourceRole}")]
    [QueryParameter("role2", "{TargetRole}")]
    public class OpenCreateLinkObjectRestCall : XrmRestCall
    {
        private readonly LinkObject _link;
        private readonly bool _supportsLinkCreationWithRoles;

        /// <summary>
        /// Joins type and GUID, so type address with GUID g gives address/g, and the path becomes
        /// type/address/g/dossier.
        /// </summary>
        public string SourceReference => GetReference(_link.Source);

        public string TargetGuid => _link.Target.Guid;
        public string TargetObjectTypeName => _link.Target.ObjectTypeName;
        public string Attribute => _link.Attribute;
        /// <summary>
        /// The link's direction is mapped to its link-table direction and then to that direction's
        /// string value.
        /// </summary>
        public string LinkDirection => _link.Direction.ToLinkTableDirection().ToStringValue();

        /// <summary>
        /// Returns null rather than the source role when roles are unsupported.
        /// </summary>
        public string SourceRole
        {
            get
            {
                if (!_supportsLinkCreationWithRoles)
                {
                    return null;
                }

                return _link.Source.Role;
            }
        }

        /// <summary>
        /// Returns null rather than the target role under the same rule.
        /// </summary>
        public string TargetRole
        {
            get
            {
                if (!_supportsLinkCreationWithRoles)
                {
                    return null;
                }

                return _link.Target.Role;
            }
        }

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
