/*
 * Builds a union select, optionally with a team filter, into one query.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select.Union
{
	public interface ISqlUnionSelectQueryBuilder
	{
		ISqlUnionSelectQueryBuilder WithTeamFilter(TeamFilter teamFilter);
		ISqlSelectQuery Build();
	}
}
