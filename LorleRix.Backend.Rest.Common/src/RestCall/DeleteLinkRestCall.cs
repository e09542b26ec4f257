/*
 * Builds a DELETE request for the link between a source object and a LinkTarget inside a dossier.
 * The source type and Gguid fill the path directly. The dossier value is recomputed on each read
 * from the link's direction, joining both sides' Guids and object types with "@" and adding the
 * link attribute when one is set.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/type/{ObjectTypeName}/{Gguid}/dossier/{DossierGguid}")]
    [HttpMethodDelete]
    public class DeleteLinkRestCall : XrmRestCall
    {
        public string ObjectTypeName { get; }

        public string Gguid { get; }

        /// <summary>
        /// Has the same name as the {DossierGguid} placeholder and is rebuilt on each read from the
        /// stored LinkTarget and the source values.
        /// </summary>
        public string DossierGguid
        {
            get { return GetDossierGguid(); }
        }

        private readonly LinkTarget _linkTarget;

        public DeleteLinkRestCall(ObjectTypeName sourceObjectTypeName, GUID sourceGguid, LinkTarget linkTarget)
        {
            _linkTarget = linkTarget;
            ObjectTypeName = sourceObjectTypeName;
            Gguid = sourceGguid;
        }

        /// <summary>
        /// Only the target's direction decides which side is written first. Any direction other
        /// than TargetToSource keeps the source first.
        /// </summary>
        private string GetDossierGguid()
        {
            string firstSideObjectType;
            string firstSideGguid;
            string secondSideObjectType;
            string secondSideGguid;

            // With a target-to-source target, the target is written first and the source second.
            // Otherwise the source comes first.
            if (_linkTarget.Direction == LinkDirection.TargetToSource)
            {
                firstSideObjectType = _linkTarget.ObjectTypeName;
                firstSideGguid = _linkTarget.Guid;
                secondSideObjectType = ObjectTypeName;
                secondSideGguid = Gguid;
            }
            else
            {
                firstSideObjectType = ObjectTypeName;
                firstSideGguid = Gguid;
                secondSideObjectType = _linkTarget.ObjectTypeName;
                secondSideGguid = _linkTarget.Guid;
            }

            // Example: source ADDRESS/S1 and target PROJECT/T1 give "S1@ADDRESS@T1@PROJECT", or
            // "T1@PROJECT@S1@ADDRESS" when the direction is TargetToSource.
            string dossierGguid = firstSideGguid + "@" + firstSideObjectType + "@" + secondSideGguid + "@" + secondSideObjectType;

            // An empty or null attribute adds nothing, so the value stays at four parts; unlike
            // the link-object variant, roles are never appended here.
            if (!string.IsNullOrEmpty(_linkTarget.Attribute))
            {
                dossierGguid += "@" + _linkTarget.Attribute;
            }

            return dossierGguid;
        }
    }
}
