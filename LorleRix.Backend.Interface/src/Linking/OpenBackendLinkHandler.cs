/*
 * Converts link query result records to and from link parameters for a backend whose link
 * descriptions carry an explicit direction constant. ResolveLinkQueryResultParameters reads the
 * relation name, the LINKDIRECTION field and two role fields. SetLinkQueryResultParameters writes
 * the same fields and applies the same role-swap condition, so the swap undoes itself on a round
 * trip. The primary-link and parent-GUID members return empty or false results, and link table
 * names are compared ordinally, ignoring case.
 */
using System;
using System.Collections.Generic;
using VelreRa.Extensions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace LorleRix.Backend.Interface.Linking
{
    public class OpenBackendLinkHandler : BackendLinkHandlerBase
    {
        /// <summary>
        /// Field holding the direction in link query results; GetLinkDirection reads it and
        /// SetLinkQueryResultParameters writes it.
        /// </summary>
        private static readonly FieldName LinkDirectionFieldName = (FieldName)"LINKDIRECTION";

        public override string GeneralLinkAttribute => string.Empty;

        public override bool LinkDescriptionContainsEffectiveDirectionForDirectedLinks => true;

        /// <summary>
        /// Mirrors the property above, so it is always true.
        /// </summary>
        public override bool StrictDirectionMatchingForDirectedLinksBetweenDifferentTypes => LinkDescriptionContainsEffectiveDirectionForDirectedLinks;

        public override LinkDescriptionDirection ResolveEffectiveLinkDescriptionDirection(
            LinkDescription linkDescription,
            ObjectTypeName sourceObjectTypeName,
            ObjectTypeName targetObjectTypeName)
        {
            // The source and target type names do not affect the result; only the description's
            // LinkDirection constant does.
            return GetLinkDescriptionDirectionFromConstant(linkDescription.LinkDirection);
        }

        private LinkDescriptionDirection GetLinkDescriptionDirectionFromConstant(string linkDirectionConstant)
        {
            // Matching is case-insensitive through ToUpperInvariant, so "left_to_right" yields
            // LeftToRight. Null, empty or any other constant falls to Bidirectional.
            switch (linkDirectionConstant?.ToUpperInvariant())
            {
                case "LEFT_TO_RIGHT":
                    return LinkDescriptionDirection.LeftToRight;

                case "RIGHT_TO_LEFT":
                    return LinkDescriptionDirection.RightToLeft;

                default:
                    return LinkDescriptionDirection.Bidirectional;
            }
        }

        public override void ResolveLinkQueryResultParameters(
            IDataObject linkQueryResultDataObject,
            ObjectTypeName sourceObjectTypeName,
            ObjectTypeName targetObjectTypeName,
            out string linkAttribute,
            out LinkDirection effectiveLinkDirection,
            out string sourceRole,
            out string targetRole)
        {
            linkAttribute = GetStringFieldValue(linkQueryResultDataObject, FieldNames.Link.RelationName);

            effectiveLinkDirection = GetLinkDirection(linkQueryResultDataObject);

            var fallbackSourceRole = GetStringFieldValue(linkQueryResultDataObject, FieldNames.Link.Role1);
            var fallbackTargetRole = GetStringFieldValue(linkQueryResultDataObject, FieldNames.Link.Role2);

            // Roles are swapped only for TargetToSource links between different types. For
            // example, with types A and B, Role1 "x" and Role2 "y" under TargetToSource give
            // sourceRole "y" and targetRole "x". Between two objects of type A, the roles stay as
            // stored.
            if (effectiveLinkDirection == LinkDirection.TargetToSource &&
                sourceObjectTypeName != targetObjectTypeName)
            {
                sourceRole = fallbackTargetRole;
                targetRole = fallbackSourceRole;
            }
            else
            {
                sourceRole = fallbackSourceRole;
                targetRole = fallbackTargetRole;
            }
        }

        private LinkDirection GetLinkDirection(IDataObject dataObject)
        {
            // A missing field and a null value both mean Bidirectional; any other value is
            // converted through its string form.
            if (!dataObject.Fields.TryGetValue(LinkDirectionFieldName, out var linkDirectionValue) ||
                linkDirectionValue == null)
            {
                return LinkDirection.Bidirectional;
            }

            return linkDirectionValue.ToString().ToEnumValue<LinkDirection>();
        }

        private string GetStringFieldValue(IDataObject dataObject, FieldName fieldName)
        {
            // A missing field or a null value gives null rather than an empty string, so absent
            // values stay distinguishable from empty ones.
            if (dataObject.Fields.TryGetValue(fieldName, out var value) && value != null)
            {
                return value.ToString();
            }
            return null;
        }


        public override bool LinkTableContainsBothDirectionsForLinksBetweenSameType => false;

        public override void SetLinkQueryResultParameters(
            IDataObject linkQueryResultDataObject,
            ObjectTypeName sourceObjectTypeName,
            ObjectTypeName targetObjectTypeName,
            string attribute,
            LinkDirection effectiveLinkDirection,
            LinkDirection tableLinkDirection,
            string sourceRole,
            string targetRole)
        {
            linkQueryResultDataObject.Fields[FieldNames.Link.RelationName] = attribute;
            linkQueryResultDataObject.Fields[LinkDirectionFieldName] = effectiveLinkDirection.ToStringValue();

            string fallbackSourceRole;
            string fallbackTargetRole;
            // This is the same condition as in ResolveLinkQueryResultParameters. Writing
            // sourceRole "a" and targetRole "b" for TargetToSource between types A and B stores
            // Role1 "b" and Role2 "a", which resolving returns as "a" and "b" again.
            if (effectiveLinkDirection == LinkDirection.TargetToSource &&
                sourceObjectTypeName != targetObjectTypeName)
            {
                fallbackSourceRole = targetRole;
                fallbackTargetRole = sourceRole;
            }
            else
            {
                fallbackSourceRole = sourceRole;
                fallbackTargetRole = targetRole;
            }

            linkQueryResultDataObject.Fields[FieldNames.Link.Role1] = fallbackSourceRole;
            linkQueryResultDataObject.Fields[FieldNames.Link.Role2] = fallbackTargetRole;
        }

        public void StoreDescriptions(IDictionary<ObjectTypeName, DataObjectDescription> descriptions)
        {
        }

        public override string TransitivePrimaryLinkAttribute => string.Empty;

        public override bool TryGetPrimaryLinkAttribute(
            ObjectTypeName sourceObjectTypeName,
            ObjectTypeName parentObjectTypeName,
            out string primaryLinkAttribute,
            out LinkDirection primaryLinkDirection)
        {
            // Reports that no primary link exists; when false is returned, the out values carry no
            // meaning.
            primaryLinkAttribute = null;
            primaryLinkDirection = LinkDirection.Bidirectional;
            return false;
        }

        public override string GeneratePrimaryLinkCaption(IDataObject primaryLinkedDataObject)
        {
            return string.Empty;
        }

        public override IEnumerable<KeyValuePair<ObjectTypeName, FieldName>> GetParentGuidFields(ObjectTypeName sourceObjectTypeName)
        {
            return System.Linq.Enumerable.Empty<KeyValuePair<ObjectTypeName, FieldName>>();
        }

        /// <summary>
        /// Created once per handler instance, so the getter returns the same comparer each time.
        /// </summary>
        public override IComparer<ObjectTypeName> LinkTableNameComparer { get; } =
            new ObjectTypeNameComparer();

        private class ObjectTypeNameComparer : IComparer<ObjectTypeName>
        {
            public int Compare(ObjectTypeName left, ObjectTypeName right)
            {
                // Ordinal comparison ignoring case: "task" and "TASK" compare as 0, so names
                // differing only in case are treated as equal.
                return String.Compare(left, right, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
