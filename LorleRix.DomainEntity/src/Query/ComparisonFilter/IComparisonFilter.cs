/*
 * Adds to a query filter the compared field and its comparison operator.
 */
namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
	public interface IComparisonFilter : IQueryFilter
	{
		FieldName FieldName { get; }

		ComparisonOperator Operator { get; }
	}
}
