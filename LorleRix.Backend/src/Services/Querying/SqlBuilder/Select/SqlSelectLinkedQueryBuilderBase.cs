/*
 * Shared base for select builders that query a target type through links from a source type. It
 * hands the target type to the general select builder as its object type and keeps the source
 * type, an optional source record id and the link descriptions. Subclasses supply the source table
 * name, which field addressing and filter serialization use, and say whether direction constraints
 * are allowed. CreateLinkConstraints turns every link description into ";"-joined key=value parts:
 * a quoted link attribute, a direction for same-type links, and left/right roles ordered as the
 * caller asks when the server supports role queries.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select
{
    public abstract class SqlSelectLinkedQueryBuilderBase : SqlSelectQueryBuilderBase
    {
        /// <summary>
        /// Which side of the join holds the target; decides whether the target role goes into
        /// leftRole or rightRole.
        /// </summary>
        protected enum LinkConstraintTargetRoleOrdering
        {
            TargetOnLeft,
            TargetOnRight
        }

        /// <summary>
        /// When false, no linkDirection part is produced.
        /// </summary>
        protected abstract bool SupportsDirectionQuery { get; }

        /// <summary>
        /// Name under which the source table is referenced by field addressing and filter
        /// serialization.
        /// </summary>
        protected abstract string GetSourceTableName();

        protected ObjectTypeName SourceObjectTypeName { get; }
        protected GUID SourceGuid { get; }

        public IReadOnlyCollection<LinkQueryDescription> LinkQueryDescriptions { get; }

        /// <summary>
        /// The target type goes to the base as its object type, so ObjectTypeName here always means
        /// the target.
        /// </summary>
        protected SqlSelectLinkedQueryBuilderBase(Server.Feature.IServerFeatureSet serverFeatureSet,
            IBackendQueryHandler backendQueryHandler, ITeamFilterSerializer teamFilterSerializer,
            IQueryFilterSerializer queryFilterSerializer, IQueryModifierService queryModifierService,
            ISmartTagFilterSerializer smartTagFilterSerializer,
            ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions)
            : base(serverFeatureSet, backendQueryHandler, teamFilterSerializer, queryFilterSerializer,
                queryModifierService, smartTagFilterSerializer, targetObjectTypeName, null)
        {
            SourceObjectTypeName = sourceObjectTypeName;
            SourceGuid = sourceGuid;
            LinkQueryDescriptions = linkQueryDescriptions;
        }

        protected override FieldName GetAddressableFieldName(FieldName fieldName)
        {
            // Field names are resolved against the source table name and the target type.
            return fieldName.AddressableFieldName(GetSourceTableName(), ObjectTypeName);
        }

        protected override string SerializeFilter(IQueryFilter queryFilter)
        {
            return QueryFilterSerializer.Serialize(queryFilter, GetSourceTableName(), ObjectTypeName);
        }

        protected virtual string CreateLinkConstraints(LinkConstraintTargetRoleOrdering targetRoleOrdering)
        {
            // A null or empty collection yields an empty string.
            if (LinkQueryDescriptions == null || !LinkQueryDescriptions.Any())
            {
                return string.Empty;
            }

            // Each description gives zero to four parts (attribute, direction, two roles), all
            // joined with ";", e.g. "linkAttribute='A';leftRole='S';rightRole='T'".
            IEnumerable<string> parts = LinkQueryDescriptions
                .SelectMany(linkQueryDescription => CreateLinkConstraint(linkQueryDescription, targetRoleOrdering));
            return string.Join(";", parts);
        }

        private IEnumerable<string> CreateLinkConstraint(LinkQueryDescription linkQueryDescription,
            LinkConstraintTargetRoleOrdering targetRoleOrdering)
        {
            if (!string.IsNullOrEmpty(linkQueryDescription.Attribute))
            {
                yield return "linkAttribute=" + ToStringLiteral(linkQueryDescription.Attribute);
            }

            if (SupportsDirectionQuery)
            {
                // Direction is emitted only when linking a type to itself; otherwise a set
                // direction is ignored.
                if (linkQueryDescription.Direction.HasValue && (SourceObjectTypeName == ObjectTypeName))
                {
                    string directionValue = null;
                    // An enum value not listed leaves directionValue null, so no part is emitted.
                    switch (linkQueryDescription.Direction.Value)
                    {
                        case LinkDirection.Bidirectional:
                            directionValue = "BIDIRECTIONAL";
                            break;

                        case LinkDirection.SourceToTarget:
                            directionValue = "LEFT_TO_RIGHT";
                            break;

                        case LinkDirection.TargetToSource:
                            directionValue = "RIGHT_TO_LEFT";
                            break;
                    }

                    if (!string.IsNullOrEmpty(directionValue))
                    {
                        yield return "linkDirection='" + directionValue + "'";
                    }
                }
            }

            if (ServerFeatureSet.LinkQueryingWithRoles.IsAvailable)
            {
                // Both roles must be non-empty; a single role alone is dropped.
                if (!string.IsNullOrEmpty(linkQueryDescription.SourceRole) && !string.IsNullOrEmpty(linkQueryDescription.TargetRole))
                {
                    switch (targetRoleOrdering)
                    {
                        // Target on left: e.g. source role S and target role T give leftRole='T'
                        // and rightRole='S'.
                        case LinkConstraintTargetRoleOrdering.TargetOnLeft:
                            yield return "leftRole=" + ToStringLiteral(linkQueryDescription.TargetRole);
                            yield return "rightRole=" + ToStringLiteral(linkQueryDescription.SourceRole);
                            break;

                        case LinkConstraintTargetRoleOrdering.TargetOnRight:
                            yield return "leftRole=" + ToStringLiteral(linkQueryDescription.SourceRole);
                            yield return "rightRole=" + ToStringLiteral(linkQueryDescription.TargetRole);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Callers pass only non-empty strings, as checked before each call.
        /// </summary>
        private static string ToStringLiteral(string value)
        {
            // Doubles single quotes inside the value, e.g. O'Neil becomes 'O''Neil'.
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}
