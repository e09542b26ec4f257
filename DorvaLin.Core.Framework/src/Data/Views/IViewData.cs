/*
 * Exposes a view's sort order as a read-only list of query orderings and its displayed columns as
 * an array.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.Framework.Data.Views
{
	public interface IViewData
	{
		IReadOnlyList<IQueryOrdering> SortOrder { get; }
		DisplayColumn[] DisplayColumns { get; }
	}
}
