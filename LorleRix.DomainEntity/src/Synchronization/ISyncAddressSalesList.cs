/*
 * A sales list tied to one address, keyed by its GUID.
 */
namespace LorleRix.DomainEntity.Synchronization
{
	public interface ISyncAddressSalesList : ISyncSalesListBase
	{
		GUID AddressGuid { get; set; }
	}
}
