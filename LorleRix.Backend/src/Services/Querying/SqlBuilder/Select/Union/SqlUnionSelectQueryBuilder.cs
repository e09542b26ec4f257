/*
 * Combines several select queries into one UNION ALL query and, when none of them already carries
 * a team filter, appends a TeamFilter function built from the serialized team filter.
 * WithTeamFilter must be called before Build for the filter to apply; Build reports whether the
 * final SQL contains a team filter.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Services.Querying.Serializers;
using LorleRix.DomainEntity;
 
namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select.Union
{
    public class SqlUnionSelectQueryBuilder : ISqlUnionSelectQueryBuilder
    {
        private readonly ITeamFilterSerializer _teamFilterSerializer;
        private readonly IReadOnlyCollection<ISqlSelectQueryBuilder> _selectQueryBuilders;
        /// <summary>
        /// Stays null until WithTeamFilter is called; null means no team filter is appended.
        /// </summary>
        private TeamFilter _teamFilter;
 
        internal SqlUnionSelectQueryBuilder(ITeamFilterSerializer teamFilterSerializer, IReadOnlyCollection<ISqlSelectQueryBuilder> selectQueryBuilders)
        {
            _teamFilterSerializer = teamFilterSerializer;
            _selectQueryBuilders = selectQueryBuilders;
        }
 
        public ISqlUnionSelectQueryBuilder WithTeamFilter(TeamFilter teamFilter)
        {
            _teamFilter = teamFilter;
            return this;
        }
 
        public ISqlSelectQuery Build()
        {
            ISqlSelectQuery[] selectQueries = _selectQueryBuilders
                .Select(builder => builder.Build())
                .ToArray();
 
            string sql = string.Join(" UNION ALL ", selectQueries.Select(selectQuery => selectQuery.Sql));
 
            // If any member query already has a team filter, no outer one is added on top of it.
            bool containsTeamFilter = selectQueries.Any(selectQuery => selectQuery.ContainsTeamFilter);
 
            if (!containsTeamFilter)
            {
                string teamFilterSqlFunction = BuildTeamFilter();
 
                if (!string.IsNullOrEmpty(teamFilterSqlFunction))
                {
                    // The function follows the whole union after a space, e.g. "... UNION ALL ...
                    // TeamFilter(Person;5,7)".
                    sql = sql + " " + teamFilterSqlFunction;
                    containsTeamFilter = true;
                }
            }
 
            return new SqlSelectQuery(sql, containsTeamFilter);
        }
 
        private string BuildTeamFilter()
        {
            // Without an object type name or a non-empty serialized filter, no function is built.
            if (_teamFilter == null
                || string.IsNullOrEmpty(_teamFilter.ObjectTypeName))
            {
                return null;
            }
 
            string teamFilterString = _teamFilterSerializer.Serialize(_teamFilter);
 
            if (string.IsNullOrEmpty(teamFilterString))
            {
                return null;
            }
 
            return $"TeamFilter({_teamFilter.ObjectTypeName};{teamFilterString})";
        }
    }
}
