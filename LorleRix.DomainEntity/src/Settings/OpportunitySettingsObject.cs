/*
 * GWOPPORTUNITY settings: a BSPRODUCT link search filter, and flags for product catalog
 * availability and multi-currency products. Both flags default to false.
 */
namespace LorleRix.DomainEntity.Settings
{
    [PropertyBasedServerSettings(ObjectTypeName = "GWOPPORTUNITY")]
    public sealed class OpportunitySettingsObject
    {
        [ServerProperty("LinkSearchFilter", "BSPRODUCT")]
        public string ProductSearchFilter { get; set; }

        [ServerProperty("MobileApps/ProductCatalog", "Available")]
        public bool ProductCatalogAvailable { get; set; }

        [ServerProperty("Product/AdminOptions", "UseMultiCurrency")]
        public bool ProductsUseMultiCurrency { get; set; }
    }
}
