using System.Linq.Expressions;

namespace LorleRix.DomainEntity.Query
{
	/// <summary>
	/// Filter for a query which can never return any results.
	/// </summary>
	public class ContradictionFilter : IQueryFilter
	{
		/// <summary>
		/// This returns false for every object, including null, so an AND containing it matches
		/// nothing.
		/// </summary>
		public bool IsSatisfiedBy(IDataObject dataObject)
		{
			// Impossible filter.
			return false;
		}

		public IQueryFilter Clone()
		{
			// The filter holds no state, so a new instance is a full copy.
			return new ContradictionFilter();
		}
	}
}
