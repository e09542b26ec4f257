/*
 * Builds a linked select that finds target objects through an IsLinkedToWhere condition anchored
 * on one source object's GGUID. WHERE parts are yielded lazily in a fixed order: the link
 * condition first, then search, then smart tags, then the query filter. Each part after the first
 * is added only when present. Direction constraints count as supported only when the server
 * feature set reports it.
 */
using System.Collections.Generic;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select
{
    public class SqlSelectIsLinkedToWhereQueryBuilder : SqlSelectLinkedQueryBuilderBase
    {
        internal SqlSelectIsLinkedToWhereQueryBuilder(IServerFeatureSet serverFeatureSet, IBackendQueryHandler backendQueryHandler, ITeamFilterSerializer teamFilterSerializer,
            IQueryFilterSerializer queryFilterSerializer, IQueryModifierService queryModifierService, ISmartTagFilterSerializer smartTagFilterSerializer,
            ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName,
            IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions)
            : base(serverFeatureSet, backendQueryHandler, teamFilterSerializer, queryFilterSerializer, queryModifierService, smartTagFilterSerializer, sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescriptions)
        {
        }

        /// <summary>
        /// Uses the source object type name itself as the source table name.
        /// </summary>
        protected override string GetSourceTableName()
        {
            return SourceObjectTypeName;
        }

        protected override IEnumerable<string> CollectWhereSqlParts()
        {
            // The link condition is always yielded, so a query with no other criteria is still
            // limited to objects linked to the source.
            yield return BuildIsLinkedToWhereString();

            var searchString = BuildWhereSearchSql();
            if (searchString != null)
            {
                yield return searchString;
            }

            // Smart tags are skipped when the server lacks the feature, even if tags were set.
            if (ServerFeatureSet.SmartTags.IsAvailable && SmartTags != null)
            {
                yield return SerializeSmartTags(SmartTags);
            }

            if (Query?.Filter != null)
            {
                yield return SerializeFilter(Query.Filter);
            }
        }

        protected override bool SupportsDirectionQuery => ServerFeatureSet.IsLinkedToWhereSupportsDirection.IsAvailable;

        private string BuildIsLinkedToWhereString()
        {
            // Requests target-on-left ordering. A non-empty constraint string is prefixed with a
            // semicolon so it follows the source WHERE clause inside the call, giving
            // Target.IsLinkedToWhere(<source>:WHERE Src.GGUID=<hex>;<constraints>).
            string linkConstraints = CreateLinkConstraints(LinkConstraintTargetRoleOrdering.TargetOnLeft);
            if (!string.IsNullOrEmpty(linkConstraints))
            {
                linkConstraints = ";" + linkConstraints;
            }

            string sourceTypeName = CreateTableNameString(SourceObjectTypeName);
            return $"{ObjectTypeName}.IsLinkedToWhere({sourceTypeName}:WHERE {SourceObjectTypeName}.GGUID={SourceGuid.AsHexadecimal}{linkConstraints})";
        }
    }
}
