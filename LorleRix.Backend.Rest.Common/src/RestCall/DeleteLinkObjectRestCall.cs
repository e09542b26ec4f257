/*
 * Builds a DELETE request that removes one link, described by a LinkObject, from a dossier. The
 * constructor orders the link once into left and right sides, and both path values are read from
 * that ordered copy, so they always agree. The dossier value joins side Guids, object types, an
 * optional link attribute and optional roles with "@". Roles are sent only when the caller says
 * the server supports deleting links by role.
 */
using System.Collections.Generic;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/type/{LeftSideReference}/dossier/{DossierGguid}")]
    [HttpMethodDelete]
    public class DeleteLinkObjectRestCall : XrmRestCall
    {
        /// <summary>
        /// Has the same name as the {LeftSideReference} placeholder in the RestPath and is rebuilt
        /// from the ordered left side on each read.
        /// </summary>
        public string LeftSideReference
        {
            get { return GetReference(_orderedLinkObject.Left); }
        }

        /// <summary>
        /// Recomputed on each read from the ordered link and the role flag, so it always matches
        /// the values the constructor was given.
        /// </summary>
        public string DossierGguid
        {
            get { return GetDossierGguid(); }
        }

        private readonly OrderedLinkObject _orderedLinkObject;

        private readonly bool _supportsLinkDeletionWithRoles;

        public DeleteLinkObjectRestCall(LinkObject link, bool supportsLinkDeletionWithRoles)
        {
            // The ordering is done once here; GetReference and GetDossierGuidParts both read the
            // same ordered sides.
            _orderedLinkObject = OrderedLinkObject.CreateLeftToRightOrdered(link);
            _supportsLinkDeletionWithRoles = supportsLinkDeletionWithRoles;
        }

        /// <summary>
        /// Gives "type/guid", e.g. a side with type ADDRESS and Guid A1 gives "ADDRESS/A1".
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
        /// Parts come in the fixed order left Guid, left type, right Guid, right type, then
        /// optional attribute and roles. Example: A1, ADDRESS, B2, PROJECT with attribute Owner and
        /// roles Lead and Member gives "A1@ADDRESS@B2@PROJECT@Owner@Lead@Member" when roles are
        /// supported.
        /// </summary>
        private IEnumerable<string> GetDossierGuidParts()
        {
            var leftSide = _orderedLinkObject.Left;
            var rightSide = _orderedLinkObject.Right;
            yield return leftSide.Guid;
            yield return leftSide.ObjectTypeName;
            yield return rightSide.Guid;
            yield return rightSide.ObjectTypeName;

            // With no attribute the value stops after the four side parts, and roles are never
            // added even if both are set.
            if (string.IsNullOrEmpty(_orderedLinkObject.Attribute))
            {
                yield break;
            }

            yield return _orderedLinkObject.Attribute;

            // Both roles must be present; if either is missing, neither is sent, so the server
            // never sees a lone role.
            if (!_supportsLinkDeletionWithRoles || string.IsNullOrEmpty(leftSide.Role) || string.IsNullOrEmpty(rightSide.Role))
            {
                yield break;
            }

            yield return leftSide.Role;
            yield return rightSide.Role;
        }
    }
}
