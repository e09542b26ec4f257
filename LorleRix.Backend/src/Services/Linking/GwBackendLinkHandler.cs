/*
 * Maps backend object types to table signs and primary-link hierarchy descriptions, and uses the
 * alphabetical order of table signs to interpret the stored direction of links between different
 * types. Per-type descriptions are built lazily from the session metadata on first lookup, and the
 * cache is replaced whenever the metadata reports changed object types. Table signs come from that
 * metadata first, then from a fixed fallback map, and otherwise from the type name itself.
 * Direction resolution, the comparer and the primary-link attribute names all go through
 * GetTableSign, so they follow the current metadata. Parent summaries give display text for
 * address parents or a single generic field for others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Collection;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.Backend.Session;
using LorleRix.Backend.Session.Metadata;

namespace LorleRix.Backend.Services.Linking
{
    public class GwBackendLinkHandler : BackendLinkHandlerBase
    {
        /// <summary>
        /// Field that holds the stored link direction in link query results; GetLinkDirection reads
        /// it and SetLinkQueryResultParameters writes it.
        /// </summary>
        private static readonly FieldName LinkDirectionFieldName = "DIRECTION";

        public static string PrimaryLinkHierarchyId = "PRIMARYLINK";

        /// <summary>
        /// Orders object types by their table sign, ordinal and case-insensitive; for example
        /// PROJECT ("PRJ") sorts before TASK ("TSK"). It is exposed as LinkTableNameComparer and
        /// drives IsInvertedDirection.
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
                return String.Compare(_getTableSignFunc(left), _getTableSignFunc(right), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Primary-link hierarchy for a single source type. Direct parent link attribute names are
        /// built from the source type's table sign and a short code for the parent type.
        /// </summary>
        private class PrimaryLinkHierarchyDescription : HardcodedHierarchyDescription
        {
            private const string TRANSITIVE_PARENT_LINK_ATTRIBUTE = "PRIMARYLINKPLUS";

            private readonly ObjectTypeName _sourceObjectTypeName;
            private readonly Func<ObjectTypeName, string> _getTableSignFunc;

            public override HardcodedGuidFieldParentDescription GuidFieldParentDescription { get; }

            /// <summary>
            /// Only these parent types can produce a direct parent link attribute; any other parent
            /// type makes TryGetDirectParentLinkAttribute return false even when it is listed as a
            /// parent.
            /// </summary>
            private readonly Dictionary<ObjectTypeName, string> _parentTypeTableShortcuts = new Dictionary<ObjectTypeName, string>
            {
                {"ADDRESS", "ADR"},
                {"PROJECT", "PRJ"},
                {"TASK", "TSK"},
            };

            public PrimaryLinkHierarchyDescription(
                ObjectTypeName sourceObjectTypeName,
                ObjectTypeName[] parentTypeNames,
                IEnumerable<ObjectTypeName> mandatoryParentTypeNames,
                HardcodedGuidFieldParentDescription guidFieldParentDescription,
                Func<ObjectTypeName, string> getTableSignFunc)
                : base(
                      PrimaryLinkHierarchyId,
                      parentTypeNames,
                      mandatoryParentTypeNames,
                      TRANSITIVE_PARENT_LINK_ATTRIBUTE)
            {
                _sourceObjectTypeName = sourceObjectTypeName;
                GuidFieldParentDescription = guidFieldParentDescription;
                _getTableSignFunc = getTableSignFunc;
            }

            /// <summary>
            /// The parent must be both in the shortcut map and among ParentObjectTypeNames.
            /// Example: source TASK with sign "TSK" and parent PROJECT gives "ITD" + "TSK" + "PRJ"
            /// = "ITDTSKPRJ". The source sign is looked up at call time, so it follows later
            /// metadata changes.
            /// </summary>
            public override bool TryGetDirectParentLinkAttribute(ObjectTypeName parentObjectTypeName, out string parentLinkAttribute)
            {
                string parentTableSign;
                if (!_parentTypeTableShortcuts.TryGetValue(parentObjectTypeName, out parentTableSign)
                    || !ParentObjectTypeNames.Contains(parentObjectTypeName))
                {
                    parentLinkAttribute = null;
                    return false;
                }

                var tableSign = _getTableSignFunc(_sourceObjectTypeName);
                parentLinkAttribute = "ITD" + tableSign + parentTableSign;
                return true;
            }
        }

        /// <summary>
        /// Per-type entry in the lazy cache; HardcodedHierarchyDescription is null for types that
        /// have no primary-link parents.
        /// </summary>
        protected class BackendLinkTypeDescription
        {
            public string TableSign { get; }

            public HardcodedHierarchyDescription HardcodedHierarchyDescription { get; }

            public BackendLinkTypeDescription(string tableSign, HardcodedHierarchyDescription hardcodedHierarchyDescription)
            {
                TableSign = tableSign;
                HardcodedHierarchyDescription = hardcodedHierarchyDescription;
            }
        }

        private readonly IBackendSession _backendSession;

        /// <summary>
        /// Not readonly because OnObjectTypesChanged replaces it; the dictionary is built on the
        /// first access to Value.
        /// </summary>
        private Lazy<IDictionary<ObjectTypeName, BackendLinkTypeDescription>> _linkTypeDescriptionsLazy;
        /// <summary>
        /// Consulted only when the metadata has no entry for a type or gives it an empty table
        /// sign.
        /// </summary>
        private readonly IDictionary<ObjectTypeName, string> _fallbackTableSignMapping = new Dictionary<ObjectTypeName, string>
        {
            {"ADDRESS", "ADR"},
            {"APPOINTMENT", "APP"},
            {"BSPRODUCT", "BPR"},
            {"BSPRODUCTGROUP", "BPG"},
            {"BSVOUCHER", "BVR"},
            {"DOCUMENT", "DOC"},
            {"EMAILSTORE", "EML"},
            {"GWDISTRIBUTION", "GWDI"},
            {"GWOPPORTUNITY", "GWOP"},
            {"GWPHONECALL", "PHC"},
            {"GWREPORT", "GWRP"},
            {"GWQUESTIONAIRE", "GWQN"},
            {"HOLIDAY", "HOL"},
            {"ITDPRODUSAGE", "ITPU"},
            {"ITDRESPLAN", "ITRP"},
            {"ITDSA", "ITSA"},
            {"ITDSPESEN", "ITSP"},
            {"ITDTIME", "ITDT"},
            {"ITDTRANCHE", "TRAN"},
            {"PROJECT", "PRJ"},
            {"TASK", "TSK"},
            {"TODO", "TDO"},
        };

        /// <summary>
        /// The comparer calls GetTableSign on every comparison, so sorting always reflects the
        /// current cached metadata rather than a copy taken here.
        /// </summary>
        public GwBackendLinkHandler(IBackendSession backendSession)
        {
            _backendSession = backendSession;

            _backendSession.Metadata.ObjectTypesChanged += OnObjectTypesChanged;
            InitializeLinkTypeDescriptions();

            LinkTableNameComparer = new TableSignComparer(GetTableSign);
        }

        public override string GeneralLinkAttribute => "Verbindung";

        public override bool LinkDescriptionContainsEffectiveDirectionForDirectedLinks => false;

        public override bool LinkDescriptionContainsEffectiveOrderingForBidirectionalLinks => true;

        /// <summary>
        /// Tied to the property above, so it is false here unless a derived class overrides it.
        /// </summary>
        public override bool StrictDirectionMatchingForDirectedLinksBetweenDifferentTypes => LinkDescriptionContainsEffectiveDirectionForDirectedLinks;

        public override LinkDescriptionDirection ResolveEffectiveLinkDescriptionDirection(
            LinkDescription linkDescription,
            ObjectTypeName sourceObjectTypeName,
            ObjectTypeName targetObjectTypeName)
        {
            // A null or unrecognised constant resolves to Bidirectional.
            var linkDirection = GetLinkDescriptionDirectionFromConstant(linkDescription.LinkDirection);

            // In this class the property is false, so resolution always goes on to the type-order
            // check below.
            if (LinkDescriptionContainsEffectiveDirectionForDirectedLinks)
            {
                return linkDirection;
            }

            // For a same-type link the comparer would return 0 anyway, so the stored direction is
            // returned unchanged either way.
            if (linkDirection == LinkDescriptionDirection.Bidirectional
                || sourceObjectTypeName == targetObjectTypeName)
            {
                return linkDirection;
            }

            // When the source sorts after the target by table sign, the stored direction refers to
            // the opposite order and is flipped. A Bidirectional value never gets here, so the else branch
            // only ever maps RightToLeft to LeftToRight.
            if (IsInvertedDirection(sourceObjectTypeName, targetObjectTypeName))
            {
                // Example: source TASK ("TSK") and target PROJECT ("PRJ"). Because "TSK" sorts
                // after "PRJ", a stored LeftToRight is returned as RightToLeft.
                return linkDirection == LinkDescriptionDirection.LeftToRight
                        ? LinkDescriptionDirection.RightToLeft
                        : LinkDescriptionDirection.LeftToRight;
            }

            return linkDirection;
        }

        /// <summary>
        /// Matching ignores case because of ToUpperInvariant, and the null-conditional call sends a
        /// null constant to the default branch.
        /// </summary>
        private LinkDescriptionDirection GetLinkDescriptionDirectionFromConstant(string linkDirectionConstant)
        {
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

        /// <summary>
        /// Roles are always returned as null. The attribute is null when the result has no relation
        /// name value.
        /// </summary>
        public override void ResolveLinkQueryResultParameters(
            IDataObject linkQueryResultDataObject,
            ObjectTypeName sourceObjectTypeName,
            ObjectTypeName targetObjectTypeName,
            out string attribute,
            out LinkDirection effectiveLinkDirection,
            out string sourceRole,
            out string targetRole)
        {
            attribute = GetStringFieldValue(linkQueryResultDataObject, FieldNames.Link.RelationName);
            sourceRole =  null;
            targetRole = null;

            var linkDirection = GetLinkDirection(linkQueryResultDataObject);

            // No direction => Bidirectional link.
            // Source and target have the same type => Direction remains unchanged from DIRECTION-field value.
            if (linkDirection == LinkDirection.Bidirectional
                || sourceObjectTypeName == targetObjectTypeName)
            {
                effectiveLinkDirection = linkDirection;
                return;
            }

            // Here the effective direction depends only on the table-sign order of the two types,
            // not on the stored value, because only its being non-Bidirectional matters.
            if (IsInvertedDirection(sourceObjectTypeName, targetObjectTypeName))
            {
                effectiveLinkDirection = LinkDirection.TargetToSource;
                return;
            }

            effectiveLinkDirection = LinkDirection.SourceToTarget;
        }

        /// <summary>
        /// True only when the source sign sorts strictly after the target sign; equal signs give
        /// false.
        /// </summary>
        private bool IsInvertedDirection(ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName)
        {
            return LinkTableNameComparer.Compare(sourceObjectTypeName, targetObjectTypeName) > 0;
        }

        /// <summary>
        /// A missing or null DIRECTION field counts as Bidirectional; otherwise the stored object
        /// is cast directly to LinkDirection.
        /// </summary>
        private LinkDirection GetLinkDirection(IDataObject dataObject)
        {
            object directionUntyped;
            return !(dataObject.Fields.TryGetValue(LinkDirectionFieldName, out directionUntyped) && directionUntyped != null)
                ? LinkDirection.Bidirectional
                : (LinkDirection)directionUntyped;
        }

        /// <summary>
        /// Returns null when the field is absent or null, and otherwise the value's ToString text.
        /// </summary>
        private string GetStringFieldValue(IDataObject dataObject, FieldName fieldName)
        {
            object resultUntyped;
            if (dataObject.Fields.TryGetValue(fieldName, out resultUntyped) && resultUntyped != null)
            {
                return resultUntyped.ToString();
            }

            return null;
        }

        public override IComparer<ObjectTypeName> LinkTableNameComparer { get; }

        /// <summary>
        /// Links between two objects of the same type are kept once per direction in the link
        /// table.
        /// </summary>
        public override bool LinkTableContainsBothDirectionsForLinksBetweenSameType => true;

        /// <summary>
        /// Only the relation name and the table direction are written. The table direction is
        /// stored as its integer value, while effectiveLinkDirection and both roles are ignored.
        /// </summary>
        public override void SetLinkQueryResultParameters(
            IDataObject linkQueryResultDataObject,
            ObjectTypeName sourceObjectTypeName,
            ObjectTypeName targetObjectTypeName,
            string attribute,
            LinkDirection effectiveLinkDirection,
            LinkTableDirection linkTableDirection,
            string sourceRole,
            string targetRole)
        {
            linkQueryResultDataObject.Fields[FieldNames.Link.RelationName] = attribute;
            linkQueryResultDataObject.Fields[LinkDirectionFieldName] = (int)linkTableDirection;
        }

        /// <summary>
        /// Lookup order is the metadata table sign if non-empty, then the fallback map, then the
        /// type name itself; an unmapped type "FOO" gets the sign "FOO".
        /// </summary>
        private string GetTableSign(ObjectTypeName objectTypeName)
        {
            var linkTypeDescription = GetLinkTypeDescription(objectTypeName);
            if (!String.IsNullOrEmpty(linkTypeDescription?.TableSign))
            {
                return linkTypeDescription.TableSign;
            }

            string signFromMapping;
            return _fallbackTableSignMapping.TryGetValue(objectTypeName, out signFromMapping)
                ? signFromMapping
                : objectTypeName;
        }

        /// <summary>
        /// Null when the type is unknown to the metadata or has no primary-link parents.
        /// </summary>
        public override HardcodedHierarchyDescription GetHardcodedHierarchyDescription(ObjectTypeName objectTypeName)
        {
            return GetLinkTypeDescription(objectTypeName)?.HardcodedHierarchyDescription;
        }

        /// <summary>
        /// Returns null when the description lists no primary-link parents. For TASK, a TASK parent
        /// is taken out of the link-based parents and expressed through the ParentTaskGuid field
        /// instead. If TASK was its only parent, a description is still created with an empty
        /// parent list.
        /// </summary>
        private PrimaryLinkHierarchyDescription CreatePrimaryLinkHierarchyDescription(DataObjectDescription dataObjectDescription)
        {
            var parentTypeNames = dataObjectDescription.PrimaryLinkParenTypeNames?.ToArray();
            if (parentTypeNames == null || !parentTypeNames.Any())
            {
                return null;
            }

            HardcodedHierarchyDescription.HardcodedGuidFieldParentDescription guidFieldParentDescription = null;
            if (dataObjectDescription.ObjectTypeName == "TASK" && parentTypeNames.Contains("TASK"))
            {
                parentTypeNames = parentTypeNames.Where(parentTypeName => parentTypeName != "TASK").ToArray();
                guidFieldParentDescription = new HardcodedHierarchyDescription.HardcodedGuidFieldParentDescription(FieldNames.Task.ParentTaskGuid, "TASK");
            }

            return new PrimaryLinkHierarchyDescription(
                dataObjectDescription.ObjectTypeName,
                parentTypeNames,
                dataObjectDescription.MandatoryPrimaryLinkParenTypeNames,
                guidFieldParentDescription,
                GetTableSign);
        }

        /// <summary>
        /// A null parent gives an empty summary rather than an exception.
        /// </summary>
        public override ParentSummary GenerateParentSummary(IDataObject parentDataObject)
        {
            if (parentDataObject == null)
            {
                return new ParentSummary(string.Empty, string.Empty);
            }

            if (parentDataObject.ObjectTypeName == ObjectTypeNames.Address)
            {
                return GenerateAddressParentSummary(parentDataObject);
            }

            return GenerateGenericParentSummary(parentDataObject);
        }

        private ParentSummary GenerateAddressParentSummary(IDataObject parentDataObject)
        {
            // IsCompany defaults to false and IsContact defaults to true, so a record is a pure
            // company only when IsContact is explicitly false. For example, IsCompany true with
            // IsContact null still shows both company and contact names.
            var isCompany = parentDataObject.GetField<bool?>(FieldNames.Address.IsCompany).GetValueOrDefault();
            var isContact = parentDataObject.GetField<bool?>(FieldNames.Address.IsContact).GetValueOrDefault(true);

            var isPureCompany = isCompany && !isContact;

            var companyName = ConcatenateFields(parentDataObject, " ",
                FieldNames.Address.CompanyName,
                FieldNames.Address.CompanyName2);

            // Special case: A pure company has no contact name => Only show the company part of the display name.
            if (isPureCompany)
            {
                return new ParentSummary(companyName, string.Empty);
            }

            var contactName = ConcatenateFields(parentDataObject, " ",
                FieldNames.Address.ChristianName,
                FieldNames.Address.NamePrefix,
                FieldNames.Address.Name);

            // The company part comes first, followed by the contact name.
            return new ParentSummary(Concatenate(", ", companyName, contactName), string.Empty);
        }

        private ParentSummary GenerateGenericParentSummary(IDataObject parentDataObject)
        {
            // KEYWORD is preferred when the object has that field; otherwise the inserting user is
            // shown. A null value becomes an empty string.
            FieldName summaryFieldName = parentDataObject.ContainsField("KEYWORD")
                                    ? "KEYWORD"
                                    : "INSERTUSER";

            return new ParentSummary(parentDataObject.GetField<string>(summaryFieldName) ?? string.Empty, string.Empty);
        }

        /// <summary>
        /// Only swaps in a new lazy holder, so the rebuild from the new metadata happens at the
        /// next lookup.
        /// </summary>
        private void OnObjectTypesChanged(object sender, EventArgs eventArgs)
        {
            InitializeLinkTypeDescriptions();
        }

        private void InitializeLinkTypeDescriptions()
        {
            // Built on first access through GetLinkTypeDescription, which also covers GetTableSign
            // and the comparer.
            _linkTypeDescriptionsLazy = new Lazy<IDictionary<ObjectTypeName, BackendLinkTypeDescription>>(CreateLinkTypDescriptions);
        }

        /// <summary>
        /// Adds one entry per metadata object type; a repeated type name overwrites the earlier
        /// entry.
        /// </summary>
        private IDictionary<ObjectTypeName, BackendLinkTypeDescription> CreateLinkTypDescriptions()
        {
            var linkTypeDescriptions = new Dictionary<ObjectTypeName, BackendLinkTypeDescription>();

            foreach (var backendObjectTypeMetadata in _backendSession.Metadata.ObjectTypes)
            {
                var hardcodedHierarchyDescription = CreatePrimaryLinkHierarchyDescription(backendObjectTypeMetadata.Description);

                var linkTypeDescription = new BackendLinkTypeDescription(backendObjectTypeMetadata.Description.TableSign, hardcodedHierarchyDescription);
                linkTypeDescriptions[backendObjectTypeMetadata.ObjectTypeName] = linkTypeDescription;
            }

            return linkTypeDescriptions;
        }

        protected BackendLinkTypeDescription GetLinkTypeDescription(ObjectTypeName objectTypeName)
        {
            BackendLinkTypeDescription linkTypeDescription;

            // Returns null when the cache has not been created yet or the type is not in it;
            // reading Value here triggers the build.
            return _linkTypeDescriptionsLazy != null && _linkTypeDescriptionsLazy.Value.TryGetValue(objectTypeName, out linkTypeDescription)
                ? linkTypeDescription
                : null;
        }
    }
}
