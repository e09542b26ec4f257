/*
 * Sales-list sync operations. The non-generic base exposes any list as ISyncSalesListBase, and the
 * generic layer maps that to a strongly typed SpecificSalesList. Each sealed subclass puts that
 * list under its own JSON name, such as "priceList" or "addressRebateList". Address and plain
 * lists differ only in their list type.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Synchronization.Operation
{
	public abstract class SyncSalesOperation : SyncOperationBase
	{
		/// <summary>
		/// Annotated as never returning null; the generic subclass supplies it.
		/// </summary>
		public abstract ISyncSalesListBase SalesList { [NotNull] get; }
	}

	public abstract class SyncSalesOperationBase<T> : SyncSalesOperation where T : ISyncSalesListBase
	{
		public abstract T SpecificSalesList { [NotNull] get; set; }

		/// <summary>
		/// Returns the same object as SpecificSalesList, so both views always agree.
		/// </summary>
		public override ISyncSalesListBase SalesList => SpecificSalesList;
	}

    public sealed class AddressPriceListOperation : SyncSalesOperationBase<SyncAddressSalesList>
    {
        [JsonProperty(PropertyName = "addressPriceList")]
        public override SyncAddressSalesList SpecificSalesList { get; set; }
    }

    public sealed class AddressRebateListOperation : SyncSalesOperationBase<SyncAddressSalesList>
    {
        [JsonProperty(PropertyName = "addressRebateList")]
        public override SyncAddressSalesList SpecificSalesList { get; set; }
    }

    public sealed class PriceListOperation : SyncSalesOperationBase<SyncSalesList>
    {
        [JsonProperty(PropertyName = "priceList")]
        public override SyncSalesList SpecificSalesList { get; set; }
    }

    public sealed class RebateListOperation : SyncSalesOperationBase<SyncSalesList>
    {
        [JsonProperty(PropertyName = "rebateList")]
        public override SyncSalesList SpecificSalesList { get; set; }
    }
}
