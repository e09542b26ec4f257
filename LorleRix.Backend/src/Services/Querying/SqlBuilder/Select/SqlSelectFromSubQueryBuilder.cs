/*
 * Builds a select whose FROM clause is another query's SQL, wrapped in parentheses and followed by
 * an alias, so that filters, search and team restrictions can be layered on an already built
 * query. The alias is either supplied by the caller or generated as sq_ followed by a new GUID.
 * The team-filter check also consults the inner query, so it reports true when the inner query
 * already contains a team filter.
 */
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Querying.Modifiers;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select
{
    public class SqlSelectFromSubQueryBuilder : SqlSelectQueryBuilderBase
    {
        private readonly ISqlSelectQuery _subQuery;

        /// <summary>
        /// Without an explicit alias, each instance gets its own sq_&lt;GUID&gt; name through the
        /// base constructor.
        /// </summary>
        internal SqlSelectFromSubQueryBuilder(IServerFeatureSet serverFeatureSet, IBackendQueryHandler backendQueryHandler, ITeamFilterSerializer teamFilterSerializer,
            IQueryFilterSerializer queryFilterSerializer, IQueryModifierService queryModifierService, ISmartTagFilterSerializer smartTagFilterSerializer,
            ISqlSelectQuery subQuery, ObjectTypeName objectTypeName)
            : base(serverFeatureSet, backendQueryHandler, teamFilterSerializer, queryFilterSerializer, queryModifierService, smartTagFilterSerializer, objectTypeName, $"sq_{GUID.Generate()}")
        {
            _subQuery = subQuery;
        }

        internal SqlSelectFromSubQueryBuilder(IServerFeatureSet serverFeatureSet, IBackendQueryHandler backendQueryHandler, ITeamFilterSerializer teamFilterSerializer,
            IQueryFilterSerializer queryFilterSerializer, IQueryModifierService queryModifierService, ISmartTagFilterSerializer smartTagFilterSerializer,
            ISqlSelectQuery subQuery, string subQueryAlias, ObjectTypeName objectTypeName)
            : base(serverFeatureSet, backendQueryHandler, teamFilterSerializer, queryFilterSerializer, queryModifierService, smartTagFilterSerializer, objectTypeName, subQueryAlias)
        {
            _subQuery = subQuery;
        }

        protected override string BuildFromSql()
        {
            // Produces "(<inner sql>) " followed by TableName. For example, an inner SELECT
            // becomes "(SELECT ...) sq_<GUID>" when the generated alias is used.
            return "(" + _subQuery.Sql + ") " + TableName;
        }

        protected override bool HasExistingTeamFilter()
        {
            return base.HasExistingTeamFilter() || _subQuery.ContainsTeamFilter;
        }
    }
}
