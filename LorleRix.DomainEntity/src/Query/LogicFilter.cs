using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace LorleRix.DomainEntity.Query
{
	/// <summary>
	/// Filter for a query, which can have one or more sub filters AND:ed or OR:ed together.
	/// </summary>
	public class LogicFilter : IQueryFilter
	{
		/// <summary>
		/// Type of this filter: AND or OR.
		/// </summary>
		public LogicFilterType LogicType { get; }

		/// <summary>
		/// Sub filters.
		/// </summary>
		public IReadOnlyList<IQueryFilter> SubFilters => _subFilters;
		/// <summary>
		/// The list never holds null, because both constructors drop null sub filters.
		/// </summary>
		private readonly List<IQueryFilter> _subFilters = new List<IQueryFilter>();

		public LogicFilter(LogicFilterType logicFilterType, params IQueryFilter[] subFilters)
		{
			LogicType = logicFilterType;
			if (subFilters != null)
			{
				// A null array, or one holding only nulls, leaves the filter with no sub filters.
				_subFilters.AddRange(subFilters.Where(subFilter => subFilter != null));
			}
		}

		public LogicFilter(LogicFilterType logicFilterType, IEnumerable<IQueryFilter> subFilters)
		{
			LogicType = logicFilterType;
			if (subFilters != null)
			{
				_subFilters.AddRange(subFilters.Where(subFilter => subFilter != null));
			}
		}

		public bool IsSatisfiedBy(IDataObject dataObject)
		{
			switch (LogicType)
			{
				case LogicFilterType.And:
					// With no sub filters, AND is true for every object and OR is false. All and
					// Any stop as soon as the result is decided, so later sub filters may not run.
					return SubFilters.All(subFilter => subFilter.IsSatisfiedBy(dataObject));
				case LogicFilterType.Or:
					return SubFilters.Any(subFilter => subFilter.IsSatisfiedBy(dataObject));
				default:
					// An unknown LogicType matches nothing.
					return false;
			}
		}

		public IQueryFilter Clone()
		{
			// Each sub filter is cloned, so the copy shares no filter instances with this one.
			return new LogicFilter(LogicType, SubFilters.Select(subFilter => subFilter.Clone()));
		}
	}
}
