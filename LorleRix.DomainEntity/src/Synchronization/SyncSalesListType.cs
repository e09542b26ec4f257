/*
 * Two sales list kinds; Rebatelist and Pricelist are aliases with equal values.
 */
namespace LorleRix.DomainEntity.Synchronization
{
	public enum SyncSalesListType
	{
		Rebate,
		Price,
		Rebatelist = Rebate,
		Pricelist = Price
	}
}
