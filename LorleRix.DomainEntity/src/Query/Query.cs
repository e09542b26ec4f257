using System;
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query
{
	public class Query
	{
		/// <summary>
		/// Object filter.
		/// </summary>
		public IQueryFilter Filter { get; set; }

		/// <summary>
		/// Sort order.
		/// </summary>
		public IReadOnlyList<IQueryOrdering> OrderBy { get; set; }

		/// <summary>
		/// Team filter.
		/// </summary>
		public TeamFilter TeamFilter { get; set; }

		/// <summary>
		/// Makes an exact copy of this query.
		/// </summary>
		/// <returns>The copy.</returns>
		public Query Clone()
		{
			// This is a shallow copy. The filter, ordering list and team filter instances are
			// shared with the original, so mutating them affects both.
			return new Query
			{
				Filter = Filter,
				OrderBy = OrderBy,
				TeamFilter = TeamFilter
			};
		}
	}
}
