/*
 * Sort column that also serves as an ordering for a query.
 */
namespace LorleRix.DomainEntity.Query
{
	public class QueryOrdering : SortOrderColumn, IQueryOrdering
	{

	}
}
