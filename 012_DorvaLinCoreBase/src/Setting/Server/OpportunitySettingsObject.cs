using LorleRix.DomainEntity.Dossier;
using LorleRix.DomainEntity.Dossier.GWOpportunity;

using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Setting.Server.Property;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings(ObjectTypeName = "GWOPPORTUNITY")]
    public sealed class OpportunitySettingsObject
    {
        /// <summary>
        /// Only ZALDETOR sets this filter; on other backends it stays null.
        /// </summary>
        [ServerProperty(group: "LinkSearchFilter", key: "BSPRODUCT", Backend = XrmBackend.ZALDETOR)]
        public string ProductSearchFilter { get; set; }

        /// <summary>
        /// This has no Backend, unlike the other three, so it applies to every backend.
        /// </summary>
        [ServerProperty("MobileApps/ProductCatalog", "Available")]
        public bool ProductCatalogAvailable { get; set; }

        [ServerProperty("Product/AdminOptions", "UseMultiCurrency", Backend = XrmBackend.ZALDETOR)]
        public bool ProductsUseMultiCurrency { get; set; }

        [ServerProperty("genesisWorld/Customising", "DisableOpportunityCalculation", Backend = XrmBackend.ZALDETOR)]
        public bool DisableOpportunityCalculation { get; set; }
    }
}
