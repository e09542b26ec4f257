/*
 * Handles links for a backend whose link table stores a link between two different types in one
 * orientation, fixed by the order of the types' table signs. Directions read from link
 * descriptions or query rows are flipped when the source type's sign sorts after the target's.
 * Table signs come from descriptions stored through the base class, then from a fixed fallback
 * map, then from the type name itself. The comparer built in the constructor uses that lookup, so
 * direction results depend on what has been stored. The class also finds primary link attributes,
 * builds captions for primary linked objects and reports the parent-GUID field for tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace LorleRix.Backend.Interface.Linking
{
    public partial class GwBackendLinkHandler : BackendLinkHandlerBase
    {
        /// <summary>
        /// Query rows hold a LinkDirection here as an int. SetLinkQueryResultParameters writes it
        /// and GetLinkDirection casts it back.
        /// </summary>
        private static readonly FieldName LinkDirectionFieldName = "DIRECTION";

        /// <summary>
        /// Consulted only when no stored description supplies a non-empty table sign. Types that
        /// are in neither place use their own name as the sign.
        /// </summary>
        private readonly IDictionary<ObjectTypeName, string> _fallbackTableSignMapping =
            new Dictionary<ObjectTypeName, string>
            {
                { (ObjectTypeName)"ADDRESS", "ADR" },
                { (ObjectTypeName)"APPOINTMENT", "APP" },
                { (ObjectTypeName)"BSPRODUCT", "BPR" },
                { (ObjectTypeName)"BSPRODUCTGROUP", "BPG" },
                { (ObjectTypeName)"BSVOUCHER", "BVR" },
                { (ObjectTypeName)"DOCUMENT", "DOC" },
                { (ObjectTypeName)"EMAILSTORE", "EML" },
                { (ObjectTypeName)"GWDISTRIBUTION", "GWDI" },
                { (ObjectTypeName)"GWOPPORTUNITY", "GWOP" },
                { (ObjectTypeName)"GWPHONECALL", "PHC" },
                { (ObjectTypeName)"GWREPORT", "GWRP" },
                { (ObjectTypeName)"GWQUESTIONAIRE", "GWQN" },
                { (ObjectTypeName)"HOLIDAY", "HOL" },
                { (ObjectTypeName)"ITDPRODUSAGE", "ITPU" },
                { (ObjectTypeName)"ITDRESPLAN", "ITRP" },
                { (ObjectTypeName)"ITDSA", "ITSA" },
                { (ObjectTypeName)"ITDSPESEN", "ITSP" },
                { (ObjectTypeName)"ITDTIME", "ITDT" },
                { (ObjectTypeName)"ITDTRANCHE", "TRAN" },
                { (ObjectTypeName)"PROJECT", "PRJ" },
                { (ObjectTypeName)"TASK", "TSK" },
                { (ObjectTypeName)"TODO", "TDO" },
            };

        public GwBackendLinkHandler()
        {
            // The comparer calls GetTableSign on every comparison, so it follows the descriptions
            // stored at that moment, not at construction.
            LinkTableNameComparer = new TableSignComparer(GetTableSign);
        }

        public override string GeneralLinkAttribute => "Verbindung";

        public override bool LinkDescriptionContainsEffectiveDirectionForDirectedLinks => false;

        // NotSupported&GhostLink: pay attention, that some atlas-versions contained bugged all & one-sided link-table-data with inverted directions (the typename not having the lower alphabetical order)
        public override bool StrictDirectionMatchingForDirectedLinksBetweenDifferentTypes => 
            LinkDescriptionContainsEffectiveDirectionForDirectedLinks;

        /// <summary>
        /// Because LinkDescriptionContainsEffectiveDirectionForDirectedLinks is false, the first
        /// branch is not taken, and directed links between different types are reoriented. Example
        /// with fallback signs: source PROJECT ("PRJ") and target ADDRESS ("ADR") give "PRJ" &gt;
        /// "ADR", so the pair is inverted and LEFT_TO_RIGHT resolves to RightToLeft.
        /// </summary>
        public override LinkDescriptionDirection ResolveEffectiveLinkDescriptionDirection(
            LinkDescription linkDescription,
            ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            var linkDescDirection = GetLinkDescriptionDirectionFromConstant(linkDescription.LinkDirection);
            if (LinkDescriptionContainsEffectiveDirectionForDirectedLinks)
            {
                return linkDescDirection;
            }

            // Unspecified links and links between the same type have no canonical orientation to
            // correct, so they pass through unchanged.
            if (linkDescDirection == LinkDescriptionDirection.Unspecified ||
                sourceObjectTypeName == targetObjectTypeName)
            {
                return linkDescDirection;
            }

            if (IsInvertedDirection(sourceObjectTypeName, targetObjectTypeName))
            {
                // Only LeftToRight and RightToLeft can reach this point, so the ternary simply
                // swaps them.
                return linkDescDirection != LinkDescriptionDirection.LeftToRight
                    ? LinkDescriptionDirection.LeftToRight
                    : LinkDescriptionDirection.RightToLeft;
            }

            return linkDescDirection;
        }

        private LinkDescriptionDirection GetLinkDescriptionDirectionFromConstant(string linkDirectionConstant)
        {
            // Matching ignores case. Null and any other constant fall through to Unspecified.
            switch (linkDirectionConstant?.ToUpperInvariant())
            {
                case "LEFT_TO_RIGHT":
                    return LinkDescriptionDirection.LeftToRight;
                case "RIGHT_TO_LEFT":
                    return LinkDescriptionDirection.RightToLeft;
            }

            return LinkDescriptionDirection.Unspecified;
        }

        /// <summary>
        /// The row's stored direction is used only to detect Unspecified and for links between the
        /// same type. Between different types, the effective direction comes only from the order of
        /// the types. Both roles are always null.
        /// </summary>
        public override void ResolveLinkQueryResultParameters(IDataObject linkQueryResultDataObject,
            ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName, out string attribute,
            out LinkDirection effectiveLinkDirection, out string sourceRole, out string targetRole)
        {
            attribute = GetStringFieldValue(linkQueryResultDataObject, FieldNames.Link.RelationName);
            sourceRole = null;
            targetRole = null;

            var direction = GetLinkDirection(linkQueryResultDataObject);
            if (direction == LinkDirection.Unspecified)
            {
                effectiveLinkDirection = direction;
                return;
            }

            if (sourceObjectTypeName == targetObjectTypeName)
            {
                effectiveLinkDirection = direction;
                return;
            }

            // Example with fallback signs: ADDRESS to PROJECT gives "ADR" < "PRJ", so LeftToRight,
            // and PROJECT to ADDRESS gives RightToLeft. Two different types with equal signs
            // compare as 0 and get LeftToRight.
            effectiveLinkDirection = IsInvertedDirection(sourceObjectTypeName, targetObjectTypeName) ? LinkDirection.RightToLeft : LinkDirection.LeftToRight;
        }

        private bool IsInvertedDirection(ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            // Inverted means the source's table sign sorts after the target's, compared ordinally
            // and ignoring case.
            return LinkTableNameComparer.Compare(sourceObjectTypeName, targetObjectTypeName) > 0;
        }

        private LinkDirection GetLinkDirection(IDataObject dataObject)
        {
            // The value is unboxed straight to the enum, which works for a boxed int, the type
            // SetLinkQueryResultParameters stores. A missing or null field counts as Unspecified.
            return dataObject.Fields.TryGetValue(LinkDirectionFieldName, out var linkDirection) && linkDirection != null ? (LinkDirection)linkDirection :
                LinkDirection.Unspecified;
        }

        private string GetStringFieldValue(IDataObject dataObject, FieldName fieldName)
        {
            // Returns null when the field is absent or its value is null.
            return dataObject.Fields.TryGetValue(fieldName, out var value) && value != null ? value.ToString() : null;
        }

        public override IComparer<ObjectTypeName> LinkTableNameComparer { get; }

        public override bool LinkTableContainsBothDirectionsForLinksBetweenSameType => true;

        /// <summary>
        /// Only the attribute and the table direction are written. The effective direction, the
        /// type names and the roles are not used here.
        /// </summary>
        public override void SetLinkQueryResultParameters(IDataObject linkQueryResultDataObject,
            ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName, string attribute,
            LinkDirection effectiveLinkDirection,
            LinkDirection tableLinkDirection, string sourceRole, string targetRole)
        {
            linkQueryResultDataObject.Fields[FieldNames.Link.RelationName] = attribute;
            linkQueryResultDataObject.Fields[LinkDirectionFieldName] = (int)tableLinkDirection;
        }

        private string GetTableSign(ObjectTypeName objectTypeName)
        {
            // A stored sign takes priority, and an empty string counts as missing.
            if (TryGetLinkTypeInfo(objectTypeName, out var linkTypeInfo) && !string.IsNullOrEmpty(linkTypeInfo.TableSign))
            {
                return linkTypeInfo.TableSign;
            }

            return _fallbackTableSignMapping.TryGetValue(objectTypeName, out var tableSign) ? tableSign : (string)objectTypeName;
        }

        public override string TransitivePrimaryLinkAttribute => "PRIMARYLINKPLUS";

        public override bool TryGetPrimaryLinkAttribute(ObjectTypeName sourceObjectTypeName,
            ObjectTypeName parentObjectTypeName,
            out string primaryLinkAttribute, out LinkDirection primaryLinkDirection)
        {
            primaryLinkAttribute = null;
            primaryLinkDirection = LinkDirection.Unspecified;

            // Fails when no descriptions have been stored for the source type.
            if (!TryGetLinkTypeInfo(sourceObjectTypeName, out BackendLinkTypeInfo info))
            {
                return false;
            }

            // Takes the first description toward the parent whose attribute matches the
            // primary-link pattern.
            var primaryLinkDescription = info.LinkDescriptions[parentObjectTypeName].FirstOrDefault(
                linkDescription => IsPrimaryLinkAttribute(linkDescription.LinkAttribute, parentObjectTypeName));

            if (primaryLinkDescription != null)
            {
                primaryLinkAttribute = primaryLinkDescription.LinkAttribute;
                // The direction is resolved from the source toward the parent, so the same
                // table-sign flipping applies as for any directed link.
                switch (ResolveEffectiveLinkDescriptionDirection(primaryLinkDescription, sourceObjectTypeName, parentObjectTypeName))
                {
                    case LinkDescriptionDirection.LeftToRight:
                        primaryLinkDirection = LinkDirection.LeftToRight;
                        break;

                    case LinkDescriptionDirection.RightToLeft:
                        primaryLinkDirection = LinkDirection.RightToLeft;
                        break;

                    default:
                        primaryLinkDirection = LinkDirection.Unspecified;
                        break;
                }
            }

            // IsPrimaryLinkAttribute rejects empty attributes, so this is true exactly when a
            // matching description was found.
            return !string.IsNullOrEmpty(primaryLinkAttribute);
        }

        /// <summary>
        /// Matches attributes that start with "ITD" and end with the parent's shortcut, ignoring
        /// case. For example, for parent ADDRESS (shortcut "ADR"), "itdxadr" matches. Parents
        /// without a shortcut never match.
        /// </summary>
        private bool IsPrimaryLinkAttribute(string linkAttribute, ObjectTypeName parentObjectTypeName)
        {
            if (string.IsNullOrEmpty(linkAttribute) ||
                !ParentTypeTableShortcuts.TryGetValue(parentObjectTypeName, out var parentTableShortcut))
            {
                return false;
            }

            return linkAttribute.StartsWith(
                       "ITD", StringComparison.OrdinalIgnoreCase) &&
                   linkAttribute.EndsWith(parentTableShortcut, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Null input gives an empty string. For an address, a missing IsCompany counts as false
        /// and a missing IsContact as true, so only an explicit company without a contact returns
        /// the company part alone. Otherwise, when both parts are non-empty, they are joined with
        /// ", ". When one part is empty, the other is returned alone. Other types use their
        /// keyword, or an empty string.
        /// </summary>
        public override string GeneratePrimaryLinkCaption(IDataObject primaryLinkedDataObject)
        {
            if (primaryLinkedDataObject == null)
            {
                return string.Empty;
            }

            if (primaryLinkedDataObject.ObjectTypeName == ObjectTypeNames.Address)
            {
                bool isCompany = primaryLinkedDataObject.GetField<bool?>(FieldNames.Address.IsCompany) ?? false;
                bool isContact = primaryLinkedDataObject.GetField<bool?>(FieldNames.Address.IsContact) ?? true;
                bool isCompanyWithoutContact = isCompany && !isContact;
                string firstCompanyPart = CombineNonEmptyFieldValues(primaryLinkedDataObject,
                    FieldNames.Address.CompanyName, FieldNames.Address.CompanyName2);
                if (isCompanyWithoutContact)
                {
                    return firstCompanyPart;
                }

                string secondCompanyPart = CombineNonEmptyFieldValues(primaryLinkedDataObject,
                    FieldNames.Address.ChristianName, FieldNames.Address.NamePrefix,
                    FieldNames.Address.Name);

                if (!string.IsNullOrEmpty(firstCompanyPart) && !string.IsNullOrEmpty(secondCompanyPart))
                {
                    return firstCompanyPart + ", " + secondCompanyPart;
                }

                return firstCompanyPart + secondCompanyPart;
            }

            return primaryLinkedDataObject.GetField<string>(FieldNames.Keyword) ?? string.Empty;
        }

        /// <summary>
        /// Only TASK yields a pair, pointing to its parent task's GUID field. All other types yield
        /// nothing.
        /// </summary>
        public override IEnumerable<KeyValuePair<ObjectTypeName, FieldName>> GetParentGuidFields(
            ObjectTypeName sourceObjectTypeName)
        {
            if ((string)sourceObjectTypeName == "TASK")
            {
                yield return new KeyValuePair<ObjectTypeName, FieldName>((ObjectTypeName)"TASK",
                    FieldNames.Task.ParentTaskGuid);
            }
        }

        /// <summary>
        /// Separate from the table-sign mapping and used only for primary-link matching. Keys use
        /// the default string comparer, so the lookup is case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, string> ParentTypeTableShortcuts =
            new Dictionary<string, string>
            {
                { "ADDRESS", "ADR" },
                { "PROJECT", "PRJ" },
                { "TASK", "TSK" },
            };

        /// <summary>
        /// Orders types by table sign, so two types with the same sign compare as equal.
        /// </summary>
        private class TableSignComparer : IComparer<ObjectTypeName>
        {
            private readonly Func<ObjectTypeName, string> _getTableSignFunc;

            public TableSignComparer(Func<ObjectTypeName, string> getTableSignFunc)
            {
                _getTableSignFunc = getTableSignFunc;
            }

            public int Compare(ObjectTypeName left, ObjectTypeName right)
            {
                return string.Compare(_getTableSignFunc(left), _getTableSignFunc(right),
                    StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
