/*
 * Rewrites an ordering list for an object type, given the selected columns, and returns the list
 * to use.
 */
using System.Collections.Generic;
using LorleRix.Backend.Services.Querying.Columns;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace LorleRix.Backend.Services.Querying.Modifiers
{
	public interface IQueryOrderingModifier
	{
		IReadOnlyList<IQueryOrdering> ProcessOrdering(IReadOnlyList<IQueryOrdering> queryOrderBy, IQueryColumns queryColumns, ObjectTypeName objectTypeName);
	}
}
