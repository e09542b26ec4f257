/*
 * Processes query filters and orderings for an object type, and accepts additional filter
 * modifiers at runtime through AddQueryFilterModifier. Ordering processing also receives the
 * query's selected columns.
 */
using System.Collections.Generic;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Services.Querying.Modifiers
{
	public interface IQueryModifierService
	{
		IQueryFilter ProcessFilter(IQueryFilter queryFilter, ObjectTypeName objectTypeName);
		IReadOnlyList<IQueryOrdering> ProcessOrdering(IReadOnlyList<IQueryOrdering> queryOrderBy, IQueryColumns queryColumns, ObjectTypeName objectTypeName);

		void AddQueryFilterModifier(IQueryFilterModifier queryFilterModifier);
	}
}
