/*
 * Shared sales list shape: list type, list GUID and data object items.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Synchronization
{
	public interface ISyncSalesListBase
	{
		SyncSalesListType Type { get; set; }

		GUID ListId { get; set; }

		IEnumerable<IDataObject> Items { get; set; }
	}
}
