/*
 * Groups the server capabilities a client checks one at a time. Each member returns its own
 * IServerFeature, and callers read that object's IsAvailable before relying on the matching
 * behaviour. The interface only exposes the flags; how each one is decided is left to
 * implementations. Related flags are separate members, so a refinement flag and the flag it
 * refines are read independently, and nothing here makes one imply the other.
 */
namespace LorleRix.Backend.Server.Feature
{
	public interface IServerFeatureSet
	{
		/// <summary>
		/// The Crafty members from here to CraftyContentPackageEndpoints are independent flags, so
		/// checking one says nothing about any other.
		/// </summary>
		IServerFeature CraftyEndpointSupportsAppWhitelisting { get; }
		IServerFeature CraftyEndpointSupportsTargetClientFiltering { get; }
		IServerFeature CraftyAppsVersionEndpoint { get; }
		IServerFeature CraftyIconDownloading { get; }
		IServerFeature CraftyIconPackageDownloading { get; }
		IServerFeature CraftyAppSettingsEndpoints { get; }
		IServerFeature CraftyContentPackageEndpoints { get; }
		IServerFeature LoadImageForDataObject { get; }
		IServerFeature ExcludePrivateForeignRecordsInQuery { get; }
		IServerFeature TeamFilterAsQueryFilter { get; }
		IServerFeature FormattedTextFieldEndpoint { get; }
		IServerFeature PagingOnIntervalDataObjectLists { get; }
		/// <summary>
		/// The three uncommitted-data flags are distinct members, so code that both references and
		/// queries uncommitted data objects has to check each flag it depends on.
		/// </summary>
		IServerFeature ManualCommittingOfUncommittedDataObjects { get; }
		IServerFeature CanReferenceUncommittedDataObjects { get; }
		IServerFeature CanQueryUncommittedDataObjects { get; }
		IServerFeature LinkJoinViews { get; }
		IServerFeature LoadSyncRecordPermissionsWithDataObjects { get; }
		IServerFeature SaveSyncRecordPermissionsWithDataObjects { get; }
		IServerFeature CreateSyncRecordSupportsTaggingAsRecentlyUsed { get; }
		/// <summary>
		/// DataObjectDuplication and the three DuplicateEndpoint flags below are read separately; a
		/// true result for the first does not, through this interface, guarantee any of the other
		/// three.
		/// </summary>
		IServerFeature DataObjectDuplication { get; }
		IServerFeature DuplicateEndpointReturnsPermissions { get; }
		IServerFeature DuplicateEndpointReturnsGuidLinkFieldValues { get; }
		IServerFeature DuplicateEndpointSupportsIncludePermissionsParameters { get; }
		IServerFeature AggregationCastsValuesToDecimal { get; }
		IServerFeature ViewContentFiltering { get; }
		IServerFeature RecurrenceEndpoints { get; }
		IServerFeature FormatPhoneNumberEndpoint { get; }
		IServerFeature DataObjectJournalEndpoint { get; }
		IServerFeature AddressDuplicateCheck { get; }
		IServerFeature GuessGenderEndpoint { get; }
		/// <summary>
		/// Single and multiple salutation lookups are distinct members, so a caller checks the one
		/// matching the lookup it will actually make.
		/// </summary>
		IServerFeature GetSingleSalutationByCountryEndpoint { get; }
		IServerFeature GetMultipleSalutationsByCountryEndpoint { get; }
		IServerFeature GuessGenderAndSalutationEndpoint { get; }
		IServerFeature GuessSalutationByFieldsEndpoint { get; }
		IServerFeature ContactsCsvImport { get; }
		IServerFeature UvzEndpoints { get; }
		IServerFeature ActivateDeactivateContactPersons { get; }
		IServerFeature ListEndpointsSupportIncludingDeactivatedContacts { get; }
		IServerFeature ConflictCheckingThroughSmartSearch { get; }
		IServerFeature CalendarViews { get; }
		IServerFeature CalendarDurationCalculation { get; }
		IServerFeature UsesFileExtensionHeaderWhenUploading { get; }
		IServerFeature SupportsEmptyFileExtensionHeader { get; }
		IServerFeature DocumentFileLockDiscarding { get; }
		IServerFeature EmailEndpointCanExcludeAttachments { get; }
		IServerFeature SetEventRegistrationStateEndpoint { get; }
		IServerFeature ConvertLeadIntoOpportunityEndpoint { get; }
		IServerFeature AvailableProductsEndpoint { get; }
		/// <summary>
		/// This is its own member, separate from AvailableProductsEndpoint; a caller adding a where
		/// filter checks both flags, since the interface does not link them.
		/// </summary>
		IServerFeature AvailableProductsEndpointSupportsWhereFilter { get; }
		IServerFeature ProductPricesEndpoint { get; }
		IServerFeature TicketServiceAgreementSearch { get; }
		IServerFeature TicketHotlineTimesCalculationEndpoint { get; }
		IServerFeature LicensedModulesInUserSelf { get; }
		IServerFeature PropertyLoading { get; }
		IServerFeature MetadataEndpoint { get; }
		IServerFeature SuggestValuesWithRawValuesInMetadata { get; }
		IServerFeature MetadataEndpointsSupportsTreeSuggestParameter { get; }
		IServerFeature MultipleLinkRolesInMetadata { get; }
		IServerFeature DatabaseListLoading { get; }
		IServerFeature PermissionOwnerContainsClientDisplayName { get; }
		IServerFeature CurrencySettings { get; }
		IServerFeature CountriesEndpoint { get; }
		IServerFeature SyncInfoEndpoint { get; }
		IServerFeature DossierSettingsEndpointSupportsMixedListMappings { get; }
		IServerFeature MetadataEndpointReturnsSearchColumns { get; }
		IServerFeature SupportsPermissionOwnerListsContainingGrantedObjectTypeRights { get; }
		IServerFeature SupportsUserPrefixedInvitationStatuses { get; }
		IServerFeature SupportsUninvitingInternalExchangeSyncOwners { get; }
		IServerFeature MultipleLinkRoles { get; }
		/// <summary>
		/// Link role flags are split per operation (creation, deletion and querying), so each
		/// operation's caller checks its own member rather than MultipleLinkRoles alone.
		/// </summary>
		IServerFeature LinkCreationWithRoles { get; }
		IServerFeature LinkDeletionWithRoles { get; }
		IServerFeature LinkQueryingWithRoles { get; }
		IServerFeature IsLinkedToWhereSupportsDirection { get; }
		IServerFeature LinkHierarchyLoading { get; }
		IServerFeature LinkListEndpoint { get; }
		IServerFeature LinkListEndpointSupportsDirection { get; }
		/// <summary>
		/// The sync flags from here to SyncAllowsLeads are separate members and are consulted
		/// independently of each other.
		/// </summary>
		IServerFeature OpenSyncOffline { get; }
		IServerFeature SyncReturnsPrimaryLinkParents { get; }
		IServerFeature SyncReturnsLinkRoles { get; }
		IServerFeature SyncReturnsCurrentMaxJournalId { get; }
		IServerFeature ServerSideViewLimitEnforcement { get; }
		IServerFeature SyncFeatureSettings { get; }
		IServerFeature SyncFeatureLinks { get; }
		IServerFeature SyncFeatureViews { get; }
		IServerFeature SyncFeatureRebateAndPriceLists { get; }
		IServerFeature SyncFeatureDossier { get; }
		IServerFeature SyncReturnsRecordCountSummary { get; }
		IServerFeature SyncReturnsSyncRecordPermissionsForExchangeSyncRecords { get; }
		IServerFeature OpportunityPositionGroupCreationViaSync { get; }
		IServerFeature SyncAllowsLeads { get; }
		IServerFeature DataObjectAttachedTags { get; }
		IServerFeature SmartTags { get; }
		IServerFeature SmartTagIcons { get; }
		IServerFeature WebAppLazyApiAccess { get; }
		IServerFeature CorporateGroupDossier { get; }
		IServerFeature CollectionDossierSupportsTypeFiltering { get; }
		IServerFeature DossierCategoryField { get; }
		IServerFeature DossierViaQuery { get; }
		IServerFeature DossierQuerySupportsNoLinkColumnsFlag { get; }
		IServerFeature IsInDossierQueryFilter { get; }
		IServerFeature AutoLoginPrivilegedOperation { get; }
		IServerFeature ContentGrabberPrivilegedOperation { get; }
		IServerFeature ReportEndpointSupportsExportOptions { get; }
		IServerFeature AuthServer { get; }
		/// <summary>
		/// This is read on its own and is not inferred from the AuthServer flag above.
		/// </summary>
		IServerFeature AuthServerSessionManagementEndpoints { get; }
		IServerFeature OAuth { get; }
		IServerFeature PushNotifications { get; }
	}
}
