/*
 * Read-only yes/no queries about editing, offline, document, product-catalog, opportunity-position
 * and auto-login capabilities, so callers need not depend on the concrete class.
 */
namespace DorvaLin.Core.Base.Availability
{
	public interface IAvailabilitySet
	{
		bool DataObjectEditingAvailable { get; }
		bool OfflineEditAvailable { get; }
		bool IncludeMaxJournalIdAvailable { get; }
		bool FavoriteHandlingOnServerAvailable { get; }
		bool RecentlyUsedOfflineCaptionNeeded { get; }
		bool ArchiveDocumentCreationAvailable { get; }
		bool IsProductCatalogAvailable { get; }
		bool CanCreateOpportunityPositionViaProductCatalog { get; }
		bool CanCreateOpportunityPositionGroupViaForm { get; }
		bool AutoLogin { get; }
	}
}
