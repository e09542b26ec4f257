/*
 * Builds a delete request for a link between two objects. The constructor turns the given link
 * into a left-to-right ordered link table object, and both route values are computed from it again
 * on every read. LeftSideReference gives the left object's type and id. DossierGguid packs both
 * sides, the attribute and, optionally, the roles into one string separated by "@".
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [HttpMethodDelete]
    [RestPath("type/{LeftSideReference}/dossier/{DossierGguid}")]
    public class DeleteLinkObjectRestCall : XrmRestCall
    {
        public string LeftSideReference => GetReference(_linkTableObject.Left);
        public string DossierGguid => GetDossierGguid();

        private readonly LinkTableObject _linkTableObject;
        private readonly bool _supportsLinkDeletionWithRoles;

        public DeleteLinkObjectRestCall(LinkObject link, bool supportsLinkDeletionWithRoles)
        {
            _linkTableObject = LinkTableObject.CreateLeftToRightOrdered(link);
            _supportsLinkDeletionWithRoles = supportsLinkDeletionWithRoles;
        }

        /// <summary>
        /// Yields "type/guid", so with type ADDRESS and guid g1 the route starts with
        /// type/ADDRESS/g1/dossier/.
        /// </summary>
        private string GetReference(LinkObject.Side side)
        {
            return $"{side.ObjectTypeName}/{side.Guid}";
        }

        private string GetDossierGguid()
        {
            return string.Join("@", GetDossierGuidParts());
        }

        /// <summary>
        /// Parts come in a fixed order and can stop early: left guid, left type, right guid, right
        /// type, then the attribute if it is non-empty, then both roles only when role deletion is
        /// supported and both roles are set. With guids g1 and g2, types ADDRESS and CONTACT and no
        /// attribute, the result is "g1@ADDRESS@g2@CONTACT". Roles are never sent without an
        /// attribute.
        /// </summary>
        private IEnumerable<string> GetDossierGuidParts()
        {
            var left = _linkTableObject.Left;
            var right = _linkTableObject.Right;

            yield return left.Guid;
            yield return left.ObjectTypeName;
            yield return right.Guid;
            yield return right.ObjectTypeName;

            if (string.IsNullOrEmpty(_linkTableObject.Attribute))
            {
                yield break;
            }

            yield return _linkTableObject.Attribute;

            if (_supportsLinkDeletionWithRoles && !string.IsNullOrEmpty(left.Role) && !string.IsNullOrEmpty(right.Role))
            {
                yield return left.Role;
                yield return right.Role;
            }
        }
    }
}
