/*
 * Rewrites a query filter for an object type and returns the filter to use.
 */
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Services.Querying.Modifiers
{
	public interface IQueryFilterModifier
	{
		IQueryFilter Process(IQueryFilter queryFilter, ObjectTypeName objectTypeName);
	}
}
