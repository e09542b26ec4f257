/*
 * Declares how a backend describes links between data objects. It covers the attribute names used,
 * how link directions and roles are resolved from or written into link query result objects, how
 * link table names are compared, and how primary links are looked up and captioned. The resolve
 * and set methods for link query results handle the same attribute, direction and roles.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace LorleRix.Backend.Interface.Linking
{
    public interface IBackendLinkHandler
    {
        string GeneralLinkAttribute { get; }

        bool LinkDescriptionContainsEffectiveDirectionForDirectedLinks { get; }

        bool StrictDirectionMatchingForDirectedLinksBetweenDifferentTypes { get; }

        LinkDescriptionDirection ResolveEffectiveLinkDescriptionDirection(LinkDescription linkDescription, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName);

        /// <summary>
        /// Returns four values through out parameters. The matching set method also takes a table
        /// link direction that this method does not report.
        /// </summary>
        void ResolveLinkQueryResultParameters(IDataObject linkQueryResultDataObject, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName, out string attribute, out LinkDirection effectiveLinkDirection, out string sourceRole, out string targetRole);

        IComparer<ObjectTypeName> LinkTableNameComparer { get; }

        bool LinkTableContainsBothDirectionsForLinksBetweenSameType { get; }

        void SetLinkQueryResultParameters(IDataObject linkQueryResultDataObject, ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName, string attribute, LinkDirection effectiveLinkDirection, LinkDirection tableLinkDirection, string sourceRole, string targetRole);

        void StoreDescriptions(IDictionary<ObjectTypeName, DataObjectDescription> descriptions);

        string TransitivePrimaryLinkAttribute { get; }

        /// <summary>
        /// Follows the Try pattern: the bool result says whether a primary link attribute and
        /// direction were found for this source and parent type pair.
        /// </summary>
        bool TryGetPrimaryLinkAttribute(ObjectTypeName sourceObjectTypeName, ObjectTypeName parentObjectTypeName, out string primaryLinkAttribute, out LinkDirection primaryLinkDirection);

        IEnumerable<KeyValuePair<ObjectTypeName, FieldName>> GetParentGuidFields(ObjectTypeName sourceObjectTypeName);

        string GeneratePrimaryLinkCaption(IDataObject primaryLinkedDataObject);
    }
}
