/*
 * Provides the store id and app id used for card scanning.
 */
namespace LorleRix.DomainEntity
{
    public interface IStoreIdProvider
    {
        string GetCardScannerStoreId();

        string GetCardScannerAppId();
    }
}
