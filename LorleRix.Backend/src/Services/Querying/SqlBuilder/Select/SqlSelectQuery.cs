/*
 * Immutable result pairing generated SQL with a flag saying whether a team filter was included in
 * it.
 */
namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select
{
    internal class SqlSelectQuery : ISqlSelectQuery
    {
        public string Sql { get; }

        public bool ContainsTeamFilter { get; }

        public SqlSelectQuery(string sql, bool containsTeamFilter)
        {
            Sql = sql;
            ContainsTeamFilter = containsTeamFilter;
        }
    }
}
