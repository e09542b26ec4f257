/*
 * A built SQL select text and whether that text contains a team filter.
 */
namespace LorleRix.Backend.Services.Querying.SqlBuilder.Select
{
	public interface ISqlSelectQuery
	{
		string Sql { get; }
		bool ContainsTeamFilter { get; }
	}
}
