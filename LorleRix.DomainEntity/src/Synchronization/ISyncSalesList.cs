/*
 * A named sales list, adding a settable name to base fields.
 */
namespace LorleRix.DomainEntity.Synchronization
{
	public interface ISyncSalesList : ISyncSalesListBase
	{
		string Name { get; set; }
	}
}
