/*
 * Abstract base that leaves both card scanner ID lookups to subclasses.
 */
namespace LorleRix.DomainEntity
{
    public abstract class StoreIdProviderBase : IStoreIdProvider
    {
        public abstract string GetCardScannerStoreId();

        public abstract string GetCardScannerAppId();
    }
}
