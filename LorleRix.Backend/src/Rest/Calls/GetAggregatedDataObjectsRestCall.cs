/*
 * Builds a grouped aggregation as custom SQL and POSTs it to the query route, expecting a
 * GroupedValueList. The SQL is built on the first read of PostBody and then cached in _sql.
 * CreateSqlQuery picks one of three shapes: a union with one aggregation per group filter, one
 * aggregation grouped by a field, or a single ungrouped aggregation. Each shape wraps a distinct
 * inner select of the target objects, reached through links from a source object when one is
 * given. Around it sits an outer select that applies the aggregate function and adds constant
 * marker columns.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.Backend.Services.Querying.SqlBuilder;
using LorleRix.Backend.Services.Querying.SqlBuilder.Select;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("query")]
    [HttpMethodPost(nameof(PostBody))]
    [HttpHeader("Content-Type", "application/json")]
    [QueryParameter("include-private-foreignrecords", "{IncludePrivateForeignRecords}")]
    public class GetAggregatedDataObjectsRestCall : XrmRestCall<GroupedValueList>
    {
        public ObjectTypeName ObjectTypeName { get; }
        public FieldName GroupByField { get; }
        public IReadOnlyCollection<IQueryFilter> GroupFilters { get; }
        public FieldName AggregationField { get; }
        public GroupedValueAggregation Aggregation { get; }
        public Query Query { get; }
        public GUID LinkSourceDataObjectGuid { get; }
        public ObjectTypeName LinkSourceObjectTypeName { get; }
        public IReadOnlyCollection<LinkQueryDescription> LinkQueryDescriptions { get; }

        /// <summary>
        /// Set this to <c>true</c> if all records linked to the source DataObject, which have their private set to <c>true</c>, should not be included in the aggregation results.
        /// </summary>
        public bool ExcludePrivateForeignRecords { get; set; }

        /// <summary>
        /// Empty while ExcludePrivateForeignRecords is false, and "false" once it is true.
        /// </summary>
        public string IncludePrivateForeignRecords
        {
            get
            {
                if (!ExcludePrivateForeignRecords)
                {
                    return string.Empty;
                }

                return "false";
            }
        }

        /// <summary>
        /// Matters only for Sum and Avg; other aggregations ignore it.
        /// </summary>
        public bool CastAggregationValueToDecimalManually { get; set; }

        /// <summary>
        /// Set every settable property before the first read. After that the SQL is cached, and
        /// later changes are not applied.
        /// </summary>
        private JObject PostBody => CreateQueryObject();

        private readonly ISqlQueryBuilderFactory _sqlQueryBuilderFactory;
        private string _sql;

        public GetAggregatedDataObjectsRestCall([NotNull] ISqlQueryBuilderFactory sqlQueryBuilderFactory, ObjectTypeName objectTypeName, FieldName aggregationField, GroupedValueAggregation aggregation, FieldName groupByField, [NotNull] Query query, [CanBeNull] ObjectTypeName linkSourceObjectTypeName = null, [CanBeNull] GUID linkSourceGuid = null, [CanBeNull] IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null)
            : this(sqlQueryBuilderFactory, objectTypeName, aggregationField, aggregation, groupByField, null, query, linkSourceObjectTypeName, linkSourceGuid, linkQueryDescriptions)
        {
        }

        /// <summary>
        /// Passes a null group field. If groupFilters is null or empty, CreateSqlQuery falls back
        /// to the ungrouped shape.
        /// </summary>
        public GetAggregatedDataObjectsRestCall([NotNull] ISqlQueryBuilderFactory sqlQueryBuilderFactory, ObjectTypeName objectTypeName, FieldName aggregationField, GroupedValueAggregation aggregation, IReadOnlyCollection<IQueryFilter> groupFilters, [NotNull] Query query, [CanBeNull] ObjectTypeName linkSourceObjectTypeName = null, [CanBeNull] GUID linkSourceGuid = null, [CanBeNull] IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null)
            : this(sqlQueryBuilderFactory, objectTypeName, aggregationField, aggregation, null, groupFilters, query, linkSourceObjectTypeName, linkSourceGuid, linkQueryDescriptions)
        {
        }

        private GetAggregatedDataObjectsRestCall([NotNull] ISqlQueryBuilderFactory sqlQueryBuilderFactory, ObjectTypeName objectTypeName, FieldName aggregationField, GroupedValueAggregation aggregation, FieldName groupByField, IReadOnlyCollection<IQueryFilter> groupFilters, [NotNull] Query query, [CanBeNull] ObjectTypeName linkSourceObjectTypeName = null, [CanBeNull] GUID linkSourceGuid = null, [CanBeNull] IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null)
        {
            _sqlQueryBuilderFactory = sqlQueryBuilderFactory;
            ObjectTypeName = objectTypeName;
            AggregationField = aggregationField;
            Aggregation = aggregation;
            GroupByField = groupByField;
            GroupFilters = groupFilters;
            Query = query;
            LinkSourceObjectTypeName = linkSourceObjectTypeName;
            LinkSourceDataObjectGuid = linkSourceGuid;
            LinkQueryDescriptions = linkQueryDescriptions;
        }

        internal JObject CreateQueryObject()
        {
            return new JObject
            {
                {"query", GetSqlQuery()}
            };
        }

        /// <summary>
        /// Builds only while _sql is null or empty, so once a query is built it is reused for every
        /// later PostBody read.
        /// </summary>
        private string GetSqlQuery()
        {
            if (string.IsNullOrEmpty(_sql))
            {
                _sql = CreateSqlQuery();
            }

            return _sql;
        }

        /// <summary>
        /// Non-empty GroupFilters are checked first, then a non-empty GroupByField. With neither,
        /// one aggregated row is produced over all matching objects.
        /// </summary>
        private string CreateSqlQuery()
        {
            if (GroupFilters?.Any() ?? false)
            {
                return CreateSqlQueryForGroupFilters();
            }
            else if (!string.IsNullOrEmpty(GroupByField))
            {
                return CreateSqlQueryForGroupField();
            }
            else
            {
                return CreateSqlQueryForNoGrouping();
            }
        }

        /// <summary>
        /// Each group filter is ANDed with the root filter, when there is one, and gets its own
        /// inner select and aggregation select without a team filter. The selects are joined in a
        /// union, and the team filter is applied once to the union. With a root filter F and three
        /// group filters G1 to G3, the union has three parts filtered by F AND G1, F AND G2 and F
        /// AND G3, each giving one aggregated row.
        /// </summary>
        private string CreateSqlQueryForGroupFilters()
        {
            var rootQueryFilter = Query?.Filter;

            var resultQueryBuilder = _sqlQueryBuilderFactory.CreateUnionSelect(GroupFilters.Select(groupFilter =>
            {
                var pairedFilters = rootQueryFilter == null ? groupFilter : new LogicFilter(LogicFilterType.And, new[] { rootQueryFilter, groupFilter });

                return CreateSubQueryBuilder(groupByField: default, queryFilter: pairedFilters);
            }).Select(subQueryBuilder =>
            {
                return CreateAggregationQueryBuilder(subQueryBuilder, groupByField: default, includeTeamFilter: false);
            }).ToArray()).WithTeamFilter(Query?.TeamFilter);

            return resultQueryBuilder.Build().Sql;
        }

        private string CreateSqlQueryForGroupField()
        {
            var subQueryBuilder = CreateSubQueryBuilder(GroupByField, Query?.Filter);
            var resultQueryBuilder = CreateAggregationQueryBuilder(subQueryBuilder, GroupByField, includeTeamFilter: true);
            return resultQueryBuilder.Build().Sql;
        }

        private string CreateSqlQueryForNoGrouping()
        {
            var subQueryBuilder = CreateSubQueryBuilder(groupByField: default, queryFilter: Query?.Filter);
            var resultQueryBuilder = CreateAggregationQueryBuilder(subQueryBuilder, groupByField: default, includeTeamFilter: true);
            return resultQueryBuilder.Build().Sql;
        }

        private ISqlSelectQueryBuilder CreateSubQueryBuilder(FieldName groupByField, IQueryFilter queryFilter)
        {
            // Uses a linked select only when both LinkSourceObjectTypeName and
            // LinkSourceDataObjectGuid are set; otherwise it uses a plain select of
            // ObjectTypeName.
            var subQueryBuilder = LinkSourceObjectTypeName != null && LinkSourceDataObjectGuid != null ?
                _sqlQueryBuilderFactory.CreateLinkedSelect(LinkSourceObjectTypeName, LinkSourceDataObjectGuid, ObjectTypeName, LinkQueryDescriptions, SqlQueryLinkFieldInclusion.NeverInclude) :
                _sqlQueryBuilderFactory.CreateSelect(ObjectTypeName);

            // Gguid is always selected, so the outer select still has a column to aggregate over
            // when there is no aggregation field.
            subQueryBuilder
                .WithDistinct(true)
                .SelectField(FieldNames.Gguid);

            var addedAggregationAndGroupFieldBecauseTheyAreTheSame = false;

            // Uses the same test as CreateAggregationQueryBuilder, so the inner select holds
            // AggregationField exactly when the outer select aggregates over it.
            if (Aggregation != GroupedValueAggregation.None && !string.IsNullOrEmpty(AggregationField))
            {
                subQueryBuilder.SelectField(AggregationField);
                addedAggregationAndGroupFieldBecauseTheyAreTheSame = true;
            }

            // The group field is skipped only when it was already added as the aggregation field.
            // For Sum over Amount grouped by Amount, the inner select holds Gguid and Amount once.
            if (!string.IsNullOrEmpty(groupByField))
            {
                //Note: this check is necessary, because some backends encounter an error when querying the same field twice in nested subqueries.
                if (!addedAggregationAndGroupFieldBecauseTheyAreTheSame || AggregationField != groupByField)
                {
                    subQueryBuilder.SelectField(groupByField);
                }
            }

            // The inner select carries the query filter but no default team filter or ordering.
            // Team filtering is left to the outer select or to the union.
            subQueryBuilder
                .WithFilter(queryFilter)
                .WithNoDefaultTeamFilter()
                .WithNoDefaultOrdering();

            return subQueryBuilder;
        }

        private ISqlSelectQueryBuilder CreateAggregationQueryBuilder(ISqlSelectQueryBuilder subQueryBuilder,
            FieldName groupByField, bool includeTeamFilter)
        {
            var selectQueryBuilder = _sqlQueryBuilderFactory.CreateSelectWithSubQuery(ObjectTypeName, subQueryBuilder.Build());

            // Selects the group field, plus a constant column holding the field's name under
            // ALIAS_GROUP_FIELD, and groups the rows by it.
            if (!string.IsNullOrEmpty(groupByField))
            {
                selectQueryBuilder.Select(QueryColumn.Field(groupByField));
                selectQueryBuilder.Select(QueryColumn.Constant(groupByField, "ALIAS_GROUP_FIELD"));
                selectQueryBuilder.WithGrouping(groupByField);
            }

            // Without a real aggregation over a field, the function runs over Gguid. The function
            // name is always the enum member's name upper-cased, so Sum becomes "SUM".
            if (Aggregation == GroupedValueAggregation.None || string.IsNullOrEmpty(AggregationField))
            {
                selectQueryBuilder.Select(QueryColumn.Function(Aggregation.ToString().ToUpperInvariant(), FieldNames.Gguid, true, "ALIAS_AGGREGATED_VALUE"));
            }
            else
            {
                // Casts only when manual casting is requested and the aggregation is Sum or Avg.
                // With the flag set, Sum is cast, but other aggregations are not.
                var castAggregationValueToDecimal = CastAggregationValueToDecimalManually &&
                    (Aggregation == GroupedValueAggregation.Sum || Aggregation == GroupedValueAggregation.Avg);

                selectQueryBuilder.Select(QueryColumn.Function(Aggregation.ToString().ToUpperInvariant(), AggregationField, false, "ALIAS_AGGREGATED_VALUE", castAggregationValueToDecimal));
            }

            // A constant column carries the object type name under OBJECT_TYPE_FOR_CUSTOM_QUERY.
            // The outer select drops the default filter and ordering because the inner select has
            // already applied the query filter.
            selectQueryBuilder.Select(QueryColumn.Constant(ObjectTypeName, "OBJECT_TYPE_FOR_CUSTOM_QUERY"))
                .WithNoDefaultFilter().WithNoDefaultOrdering();

            // The group filter union passes false here and instead applies Query.TeamFilter once
            // to the whole union.
            if (includeTeamFilter)
            {
                selectQueryBuilder.WithTeamFilter(Query?.TeamFilter);
            }
            else
            {
                selectQueryBuilder.WithNoDefaultTeamFilter();
            }

            return selectQueryBuilder;
        }
    }
}
