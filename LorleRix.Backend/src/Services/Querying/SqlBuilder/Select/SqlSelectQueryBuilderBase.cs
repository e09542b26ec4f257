/*
 * Builds the text of a SQL SELECT statement from state gathered through fluent With and Select
 * calls. Build first runs the filter and the ordering through the query modifier service, once
 * each, unless defaults were turned off. It then decides whether a team filter clause is needed
 * and joins the parts in a fixed order: SELECT, hints, DISTINCT, columns, FROM, table, WHERE, team
 * filter, GROUP BY and ORDER BY. Subclasses can adjust field addressing, filter serialization,
 * hints, the FROM table and the WHERE fragments through virtual hooks. The shared Query object is
 * changed in place by Build, and two flags keep repeated Build calls from processing it again.
 */
using VelreRa.Extensions;
using VelreRa.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.OpenSqlFilter;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select
{
    /// <summary>
    /// Base class for the implementation of the ISqlSelectQueryBuilder interface in core
    /// classes. This implementation is solely responsible for the correct (and sensible) generation
    /// of SQL statements. As such it must not be used without providing the required services through the constructor.
    /// </summary>
    public abstract class SqlSelectQueryBuilderBase : ISqlSelectQueryBuilder
    {
        protected readonly IServerFeatureSet ServerFeatureSet;
        protected readonly IBackendQueryHandler BackendQueryHandler;
        protected readonly ITeamFilterSerializer TeamFilterSerializer;
        protected readonly IQueryFilterSerializer QueryFilterSerializer;
        private readonly IQueryModifierService _queryModifierService;
        private readonly ISmartTagFilterSerializer _smartTagFilterSerializer;
        /// <summary>
        /// Set once Build has passed Query.Filter through the modifier service. WithFilter clears
        /// it so that a newly supplied filter is processed at the next Build.
        /// </summary>
        private bool _queryFilterModified;
        /// <summary>
        /// Works like _queryFilterModified, but for Query.OrderBy. WithOrdering clears it.
        /// </summary>
        private bool _queryOrderingModified;

        protected ObjectTypeName ObjectTypeName { get; }

        protected string TableName { get; }

        protected QueryColumns Columns { get; }

        protected bool Distinct { get; private set; }

        protected string SearchTerm { get; private set; }

        protected Query Query { get; }

        /// <summary>
        /// When true, Build leaves Query.Filter as it is instead of passing it to the modifier
        /// service.
        /// </summary>
        protected bool NoDefaultFilter { get; private set; }

        protected bool NoDefaultOrder { get; private set; }

        protected TeamFilter TeamFilter { get; private set; }
        protected bool NoDefaultTeamFilter { get; private set; }

        protected FieldName GroupField { get; private set; }

        protected bool IncludeUncommittedRecords { get; private set; }
        protected IReadOnlyCollection<SmartTag> SmartTags { get; private set; }

        protected SqlSelectQueryBuilderBase(IServerFeatureSet serverFeatureSet, IBackendQueryHandler backendQueryHandler, ITeamFilterSerializer teamFilterSerializer,
            IQueryFilterSerializer queryFilterSerializer, IQueryModifierService queryModifierService, ISmartTagFilterSerializer smartTagFilterSerializer, ObjectTypeName objectTypeName,
            string tableName = null)
        {
            ServerFeatureSet = serverFeatureSet;
            BackendQueryHandler = backendQueryHandler;
            TeamFilterSerializer = teamFilterSerializer;
            QueryFilterSerializer = queryFilterSerializer;
            _queryModifierService = queryModifierService;
            _smartTagFilterSerializer = smartTagFilterSerializer;
            ObjectTypeName = objectTypeName;
            // When no table name is given, the object type name is used. The table name is used in
            // FROM, in the search call prefix, for smart tags and as the default team filter type.
            TableName = tableName ?? objectTypeName;
            Columns = new QueryColumns();
            Query = new Query();
        }

        /// <summary>
        /// Identity hook that overrides can use to qualify names. It is applied to the wildcard, to
        /// every column, to the grouping field and to each ordering field.
        /// </summary>
        protected virtual FieldName GetAddressableFieldName(FieldName fieldName)
        {
            return fieldName;
        }

        protected virtual string SerializeFilter(IQueryFilter queryFilter)
        {
            return QueryFilterSerializer.Serialize(queryFilter, null, ObjectTypeName);
        }

        public ISqlSelectQueryBuilder WithDistinct(bool distinct)
        {
            Distinct = distinct;
            return this;
        }

        public virtual ISqlSelectQueryBuilder SelectField(FieldName fieldName)
        {
            return Select(QueryColumn.Field(fieldName));
        }

        public virtual ISqlSelectQueryBuilder Select(IQueryColumn queryColumn)
        {
            // A null column is ignored and the builder is returned unchanged.
            if (queryColumn != null)
            {
                Columns.Add(queryColumn);
            }
            return this;
        }

        public ISqlSelectQueryBuilder ResetSelects()
        {
            Columns.Clear();
            return this;
        }

        public ISqlSelectQueryBuilder WithFilter(IQueryFilter filter)
        {
            // A new filter turns default processing back on, so the modifier service handles it at
            // the next Build.
            NoDefaultFilter = false;
            Query.Filter = filter;
            _queryFilterModified = false;
            return this;
        }

        public ISqlSelectQueryBuilder WithNoDefaultFilter()
        {
            NoDefaultFilter = true;
            return this;
        }

        public ISqlSelectQueryBuilder WithSearchTerm(string searchTerm)
        {
            SearchTerm = searchTerm;
            return this;
        }

        public ISqlSelectQueryBuilder WithSmartTags(IReadOnlyCollection<SmartTag> smartTags)
        {
            SmartTags = smartTags;
            return this;
        }

        public ISqlSelectQueryBuilder WithTeamFilter(TeamFilter teamFilter)
        {
            NoDefaultTeamFilter = false;
            TeamFilter = teamFilter;
            return this;
        }

        public ISqlSelectQueryBuilder WithNoDefaultTeamFilter()
        {
            NoDefaultTeamFilter = true;
            return this;
        }

        public ISqlSelectQueryBuilder WithGrouping(FieldName groupField)
        {
            // A null or empty field is ignored, so it cannot clear a grouping that was set
            // earlier.
            if (!string.IsNullOrEmpty(groupField))
            {
                GroupField = groupField;
            }
            return this;
        }

        public ISqlSelectQueryBuilder WithOrdering(IReadOnlyList<IQueryOrdering> orderings)
        {
            NoDefaultOrder = false;
            Query.OrderBy = orderings;
            _queryOrderingModified = false;
            return this;
        }

        public ISqlSelectQueryBuilder WithNoDefaultOrdering()
        {
            NoDefaultOrder = true;
            // Unlike WithNoDefaultFilter, this also discards any orderings already set, so no
            // ORDER BY is emitted unless WithOrdering is called again.
            Query.OrderBy = Array.Empty<IQueryOrdering>();
            return this;
        }

        public ISqlSelectQueryBuilder WithUncommittedRecords()
        {
            IncludeUncommittedRecords = true;
            return this;
        }

        private string BuildHints()
        {
            var hints = string.Join(",", CollectHints());
            return string.IsNullOrWhiteSpace(hints)
                ? string.Empty
                : $"/* {hints} */";
        }

        /// <summary>
        /// This implementation only returns the include uncommitted records hint.
        /// Overrides to provide additional hints must execute base.CollectHints.
        /// </summary>
        protected virtual IEnumerable<string> CollectHints()
        {
            // Emitted only when uncommitted records were requested and the handler supplies a
            // non-empty hint.
            if (IncludeUncommittedRecords && !string.IsNullOrEmpty(BackendQueryHandler.IncludeUncommittedRecordsHint))
            {
                yield return BackendQueryHandler.IncludeUncommittedRecordsHint;
            }
        }

        /// <summary>
        /// This only supports a combination of fields (natively or with any alias) and/or simple expressions which must be "or-ed" together
        /// </summary>
        private string BuildColumnsSql()
        {
            // With no explicit columns the statement selects the wildcard, passed through the
            // field addressing hook.
            if (!Columns.Any())
            {
                return GetAddressableFieldName("*");
            }
            var columns = Columns.AsEnumerable();
            // Ordering fields that are not already selected are appended, so each ordered field
            // also appears in the select list.
            if (Query.OrderBy != null)
            {
                columns = columns.Concat(GetExtraOrderColumns());
            }
            var sqlParts = columns.Select(column => column.ToSql(new QueryFieldQualifier(GetAddressableFieldName)));
            return string.Join(", ", sqlParts);
        }

        private IEnumerable<IQueryColumn> GetExtraOrderColumns()
        {
            // A wildcard column already covers every field, so nothing is added.
            var containsWildcard = Columns.ContainsField("*");
            if (containsWildcard)
            {
                yield break;
            }
            // If any selected field column is qualified, added ordering columns are qualified too,
            // to match.
            var qualifiedColumnExists = Columns.Any(column => column is IQueryFieldColumn queryFieldColumn && queryFieldColumn.FieldName.IsQualified());
            foreach (var ordering in Query.OrderBy ?? Enumerable.Empty<IQueryOrdering>())
            {
                ordering.Field.ExtractObjectTypeNameAndFieldName(out var objectTypeName, out var fieldName);
                // Orderings on the source type are never added as columns. Orderings on the target
                // type are treated as this builder's own object type.
                if (objectTypeName.IsSourceType())
                {
                    continue;
                }
                if (objectTypeName.IsTargetType())
                {
                    objectTypeName = ObjectTypeName;
                }
                // A null object type falls back to the builder's own type when the name is
                // qualified.
                var qualifiedName = fieldName.FullyQualify(objectTypeName ?? ObjectTypeName);
                // A field is skipped if it is already selected by its plain name, or by its
                // qualified name when qualified columns exist.
                if (Columns.ContainsField(fieldName) || (qualifiedColumnExists && Columns.ContainsField(qualifiedName)))
                {
                    continue;
                }
                // For example, ordering by Name on the own type with only plain columns adds Name.
                // If another column is qualified, or the field belongs to another object type, the
                // qualified name is added instead.
                var differentObjectType = objectTypeName != null && !objectTypeName.Equals(ObjectTypeName);
                yield return !(qualifiedColumnExists || differentObjectType)
                    ? QueryColumn.Field(fieldName)
                    : QueryColumn.Field(qualifiedName);
            }
        }

        protected virtual string BuildFromSql()
        {
            return CreateTableNameString(TableName);
        }

        protected string CreateTableNameString(string tableName)
        {
            // The handler's prefix is prepended only when uncommitted records were requested and
            // the prefix is non-empty.
            return IncludeUncommittedRecords && !string.IsNullOrEmpty(BackendQueryHandler.IncludeUncommittedRecordsTablePrefix)
                ? BackendQueryHandler.IncludeUncommittedRecordsTablePrefix + tableName
                : tableName;
        }

        private string BuildWhereSql()
        {
            // Empty fragments are dropped and each remaining one is wrapped in parentheses. For
            // example, a search part a and a filter part b give "WHERE (a) AND (b)", and no parts
            // give an empty string.
            var whereTerms = CollectWhereSqlParts().Where(sqlPart => !string.IsNullOrEmpty(sqlPart))
                .Select(sqlPart => $"({sqlPart})");
            var whereClause = string.Join(" AND ", whereTerms);
            return !string.IsNullOrEmpty(whereClause) ? "WHERE " + whereClause : string.Empty;
        }

        /// <summary>
        /// This implementation only generates the SQL for the filter and search term.
        /// Overrides that collect additional fragments, be it from ancestors or extending implementations,
        /// must execute the base method.
        /// </summary>
        protected virtual IEnumerable<string> CollectWhereSqlParts()
        {
            // This part is null when there is no search term, and BuildWhereSql drops it.
            yield return BuildWhereSearchSql();
            // Smart tags contribute only when the server feature is available and tags were
            // supplied.
            if (ServerFeatureSet.SmartTags.IsAvailable && SmartTags != null)
            {
                yield return SerializeSmartTags(SmartTags);
            }
            if (Query?.Filter != null)
            {
                // At this point the filter has already been through the modifier service, unless
                // default filtering was turned off.
                yield return SerializeFilter(Query.Filter);
            }
        }

        protected virtual string BuildWhereSearchSql()
        {
            if (string.IsNullOrWhiteSpace(SearchTerm))
            {
                // A null, empty or whitespace-only term adds no condition.
                return null;
            }
            // Quotes and backslashes are escaped first, then * becomes the SQL wildcard %. For
            // example, O'Br* becomes matchesRelevantField('O''Br%') on the table.
            var escapedSearchTerm = Escape(SearchTerm).Replace("*", "%");
            return TableName + ".matchesRelevantField('" + escapedSearchTerm + "')";
        }

        protected virtual string SerializeSmartTags(IEnumerable<SmartTag> smartTags)
        {
            return _smartTagFilterSerializer.Serialize(TableName, smartTags);
        }

        private string BuildTeamFilterSql()
        {
            // The serializer is skipped only when defaults are off and no explicit filter was
            // given. Otherwise it is called, even with a null TeamFilter, to produce the default
            // filter.
            if (NoDefaultTeamFilter && TeamFilter == null)
            {
                return null;
            }

            var teamFilterSql = TeamFilterSerializer.Serialize(TeamFilter);
            if (string.IsNullOrEmpty(teamFilterSql))
            {
                return null;
            }

            // The filter's own object type wins when it is set, and TableName is used otherwise.
            // With table T and serializer output S, the result is TeamFilter(T;S).
            var teamFilterObjectType = TeamFilter != null && !string.IsNullOrWhiteSpace(TeamFilter.ObjectTypeName)
                ? TeamFilter.ObjectTypeName.ToString()
                : TableName;
            return $"TeamFilter({teamFilterObjectType};{teamFilterSql})";
        }

        /// <summary>
        /// Checks to see if an existing TeamFilter element is embedded within the Query.Filter.
        /// When true, that suggests the user, upstream process, etc already defined one, and we should defer to that.
        /// </summary>
        protected virtual bool HasExistingTeamFilter()
        {
            return QueryFilterContainsTeamFilterNode(Query.Filter);
        }

        private bool QueryFilterContainsTeamFilterNode(IQueryFilter queryFilter)
        {
            // Walks the filter tree depth-first, descending through logic filter sub-filters and
            // open SQL node children. It stops at the first team filter node it finds.
            if (queryFilter == null)
            {
                return false;
            }
            if (queryFilter is OpenSqlTeamFilterNode)
            {
                return true;
            }
            if (queryFilter is LogicFilter logicFilter && logicFilter.SubFilters != null)
            {
                return logicFilter.SubFilters.Any(QueryFilterContainsTeamFilterNode);
            }
            return queryFilter is IOpenSqlNode openSqlNode && openSqlNode.Children != null && openSqlNode.Children.Any(QueryFilterContainsTeamFilterNode);
        }

        private string BuildGroupingSql()
        {
            // Whitespace-only group fields produce no clause. Otherwise the field goes through the
            // addressing hook.
            return string.IsNullOrWhiteSpace(GroupField) ? null : $"GROUP BY {GetAddressableFieldName(GroupField)}";
        }

        private string BuildOrderingSql()
        {
            // A null or empty ordering list gives no ORDER BY clause.
            if (Query?.OrderBy == null || !Query.OrderBy.Any())
            {
                return string.Empty;
            }
            var orderingParts = Query.OrderBy.Select(ordering =>
            {
                // Each ordering is written as its addressed field followed by its direction
                // string, and the results are comma-joined.
                var fieldName = GetAddressableFieldName(ordering.Field);
                var direction = ordering.Direction.ToStringValue();
                return $"{fieldName} {direction}";
            });
            return "ORDER BY " + string.Join(", ", orderingParts);
        }

        public ISqlSelectQuery Build()
        {
            // The filter is processed before HasExistingTeamFilter runs, so a team filter node
            // added by the modifier service is detected.
            if (!_queryFilterModified && !NoDefaultFilter)
            {
                Query.Filter = _queryModifierService.ProcessFilter(Query.Filter, ObjectTypeName);
                _queryFilterModified = true;
            }

            if (!_queryOrderingModified && !NoDefaultOrder)
            {
                // The ordering is processed before the columns are built, so GetExtraOrderColumns
                // sees the final ordering.
                Query.OrderBy = _queryModifierService.ProcessOrdering(Query.OrderBy, Columns, ObjectTypeName);
                _queryOrderingModified = true;
            }

            // A team filter node already inside the filter suppresses the generated clause, but
            // the query is still reported as having a team filter.
            var hasExistingTeamFilter = HasExistingTeamFilter();
            var teamFilterSql = hasExistingTeamFilter ? null : BuildTeamFilterSql();
            // This indicates whether or not we have a team filter
            var teamFilterAvailable = hasExistingTeamFilter || !string.IsNullOrEmpty(teamFilterSql);

            // Null or empty parts are removed, so skipped clauses leave no gaps in the joined
            // text.
            var sqlParts = CollectSqlParts(teamFilterSql).Where(part => !string.IsNullOrEmpty(part));
            var sql = StringUtil.Join(" ", sqlParts);
            return new SqlSelectQuery(sql, teamFilterAvailable);
        }

        /// <summary>
        /// This implementation only separates the teamFilterSql part from the rest of the parts (for custom hint placement)
        /// </summary>
        private IEnumerable<string> CollectSqlParts(string teamFilterSql)
        {
            yield return "SELECT";
            yield return BuildHints();

            if (Distinct)
            {
                yield return "DISTINCT";
            }

            yield return BuildColumnsSql();
            yield return "FROM";
            yield return BuildFromSql();
            yield return BuildWhereSql();
            // The team filter is its own part, placed after the WHERE clause rather than ANDed
            // into it.
            yield return teamFilterSql;
            yield return BuildGroupingSql();
            yield return BuildOrderingSql();
        }

        /// <summary>
        ///     Escape quotes. The escaping mechanism is working with Sqlite, MSSQL and Npgsql according
        ///     to their documentation.
        /// </summary>
        protected string Escape(string value)
        {
            // Doubles single quotes and backslashes. For example, a'b\c becomes a''b\\c.
            return value.Replace("'", "''").Replace("\\", "\\\\");
        }
    }
}
