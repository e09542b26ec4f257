/*
 * Sealed holder for four ServerProperty-tagged settings: a string filter and three flags, all null
 * or false until set. Three of them name the Gw backend.
 */
using LorleRix.DomainEntity.Dossier;

using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Setting.Server.Property;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings(ObjectTypeName = "GWOPPORTUNITY")]
    public sealed class OpportunitySettingsObject
    {
        /// <summary>
        /// Only the Gw backend sets this filter; on other backends it stays null.
        /// </summary>
        [ServerProperty(group: "LinkSearchFilter", key: "BSPRODUCT", Backend = XrmBackend.Gw)]
        public string ProductSearchFilter { get; set; }

        /// <summary>
        /// This entry gives no Backend argument, so its BackendSpecified is false, unlike its three
        /// siblings.
        /// </summary>
        [ServerProperty("MobileApps/ProductCatalog", "Available")]
        public bool ProductCatalogAvailable { get; set; }

        [ServerProperty("Product/AdminOptions", "UseMultiCurrency", Backend = XrmBackend.Gw)]
        public bool ProductsUseMultiCurrency { get; set; }

        [ServerProperty("genesisWorld/Customising", "DisableOpportunityCalculation", Backend = XrmBackend.Gw)]
        public bool DisableOpportunityCalculation { get; set; }
    }
}
