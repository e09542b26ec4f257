/*
 * Declares the client's feature catalogue as read-only properties. Each property is built by a
 * fluent chain. The chain starts from AFeature(), inherited from FeatureSetBase. It may add
 * Requires with ServerFeatures capabilities and AvailableOn with product editions, version
 * arguments or platforms, and it ends with Toggle. Every property is expression-bodied, so each
 * read runs its chain again rather than returning a stored field. A closing block of aliases
 * returns other properties, so those names follow the same conditions. The constructor only
 * forwards the server feature set to the base class, and this class keeps no state of its own.
 */
using DorvaLin.Core.Base.Feature.DataProvider.Platforms;
using DorvaLin.Core.Base.Feature.DataProvider.Products;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.Base.Feature
{
    using ProductType = DorvaLin.Core.Base.Feature.DataProvider.Products.Product;

    /// <summary>
    /// Inside this class the simple name Product would resolve to the Product property declared
    /// below, so the product enum is reached through the ProductType alias set up above.
    /// </summary>
    public class FeatureSet : FeatureSetBase, IFeatureSet
    {
        /// <summary>
        /// TortaVel has no version floor, while GW needs at least 18.1.1.0.
        /// </summary>
        public IFeature TagAsRecentlyUsed => AFeature()
            .AvailableOn(ProductType.TortaVel, ProductType.GW.V(18, 1, 1, 0))
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Gated by a server capability alone, with no edition or platform condition.
        /// DocumentUpload below names the same capability, so the two stay in step only if both
        /// chains are edited together.
        /// </summary>
        public IFeature UploadPhoto => AFeature().Requires(ServerFeatures.UsesFileExtensionHeaderWhenUploading).Toggle(ToggleValue.On);

        public IFeature DocumentUpload => AFeature().Requires(ServerFeatures.UsesFileExtensionHeaderWhenUploading).Toggle(ToggleValue.On);

        /// <summary>
        /// Lists only a GW entry with a four-part version argument. Unlike TagAsRecentlyUsed, it
        /// has no TortaVel entry.
        /// </summary>
        public IFeature Maps => AFeature()
            .AvailableOn(ProductType.GW.V(18, 1, 3, 0))
            .Toggle(ToggleValue.On);

        /// <summary>
        /// The only chain in this class that uses ToggleValue.Off with no other condition, so the
        /// Off toggle alone sets its outcome.
        /// </summary>
        public IFeature RefreshCockpit => AFeature().Toggle(ToggleValue.Off);

        public IFeature OpportunitiesEdit => AFeature()
            .AvailableOn(ProductType.GW, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Has no edition or platform condition. Only the rebate and price list sync capability and
        /// the toggle are involved.
        /// </summary>
        public IFeature OpportunityPositionOfflineEdit => AFeature().Requires(ServerFeatures.SyncFeatureRebateAndPriceLists).Toggle(ToggleValue.On);

        public IFeature OpportunityPositionGroups => AFeature()
            .AvailableOn(ProductType.GW)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Repeats the GW condition of OpportunityPositionGroups and adds a sync capability for
        /// group creation.
        /// </summary>
        public IFeature OpportunityPositionGroupsOfflineCreate => AFeature()
            .Requires(ServerFeatures.OpportunityPositionGroupCreationViaSync)
            .AvailableOn(ProductType.GW)
            .Toggle(ToggleValue.On);

        public IFeature Receipts => AFeature()
            .AvailableOn(ProductType.GW)
            .Toggle(ToggleValue.On);

        public IFeature LastLogin => AFeature()
            .AvailableOn(ProductType.GW)
            .Toggle(ToggleValue.On);

        public IFeature PermissionOwnersByObjectTypeFeature => AFeature().AvailableOn(ProductType.GW).Toggle(ToggleValue.On);

        public IFeature ParentsWidget => AFeature().Requires(ServerFeatures.LinkHierarchyLoading).Toggle(ToggleValue.On);

        public IFeature PrimaryLinkWidgetOfflineRead => AFeature()
            .AvailableOn(ProductType.GW)
            .Requires(ServerFeatures.SyncReturnsPrimaryLinkParents)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Same edition and server conditions as PrimaryLinkWidgetOfflineRead above. The two chains
        /// differ only in the toggle, which is Off here.
        /// </summary>
        public IFeature PrimaryLinkWidgetOfflineEdit => AFeature()
            .AvailableOn(ProductType.GW)
            .Requires(ServerFeatures.SyncReturnsPrimaryLinkParents)
            .Toggle(ToggleValue.Off);

        /// <summary>
        /// The only GW.V call in this class whose fourth version part is non-zero.
        /// </summary>
        public IFeature AutoNumberGeneration => AFeature()
            .AvailableOn(ProductType.GW.V(18, 1, 5, 8460))
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Carries no edition, platform or server condition, only the toggle.
        /// </summary>
        public IFeature CrashReporting => AFeature()
            .Toggle(ToggleValue.On);
		
        /// <summary>
        /// The read and edit tag features both name TortaVel alone, so GW is never listed for
        /// either of them.
        /// </summary>
        public IFeature ReadTagsFeature => AFeature()
            .AvailableOn(ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        public IFeature EditTagsFeature => AFeature()
            .AvailableOn(ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// GW qualifies only from the X9 level, while any TortaVel qualifies.
        /// </summary>
        public IFeature AddressImageLoading => AFeature()
            .AvailableOn(ProductType.GW.X9, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Uses the same editions as AddressImageLoading, with GW at X9 and TortaVel at any level.
        /// </summary>
        public IFeature UploadContactImageFeature => AFeature().AvailableOn(ProductType.GW.X9, ProductType.TortaVel).Toggle(ToggleValue.On);

        /// <summary>
        /// Unlike the X9 entries around it, this one has no TortaVel argument.
        /// </summary>
        public IFeature ItdApps => AFeature()
            .AvailableOn(ProductType.GW.X9)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// This property is the member that takes the name Product, which is why the ProductType
        /// alias is used throughout the class.
        /// </summary>
        public IFeature Product => AFeature()
            .AvailableOn(ProductType.GW)
            .Toggle(ToggleValue.On);

        public IFeature CollectionDossier => AFeature()
            .AvailableOn(ProductType.GW.X9, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        public IFeature RememberCollectionDossierType => AFeature()
            .AvailableOn(ProductType.GW.X9, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        public IFeature OfflineFeature => AFeature().AvailableOn(ProductType.GW, ProductType.TortaVel).Toggle(ToggleValue.On);

        public IFeature FavorOfflineStoredDocumentFiles => AFeature()
            .AvailableOn(ProductType.GW)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// GW is given a version argument while TortaVel is listed without one.
        /// </summary>
        public IFeature DeferredDocumentUploading => AFeature()
            .AvailableOn(ProductType.GW.V(19, 1, 10, 0), ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Chains two Requires calls, each naming a separate server capability.
        /// ServerSideViewLimitEnforcement is also required by DocumentViewFavorization and
        /// EmailViewFavorization.
        /// </summary>
        public IFeature OfflineViewLimitOnServerSide => AFeature()
            .Requires(ServerFeatures.ServerSideViewLimitEnforcement)
            .Requires(ServerFeatures.SyncFeatureSettings)
            .Toggle(ToggleValue.On);

        public IFeature FormattedFieldEditing => AFeature()
            .Toggle(ToggleValue.On);

        /// <summary>
        /// TimeRecordingCreate, TimeRecordingEdit and TimeRecordingRead near the end all return
        /// this property. Changing this chain changes all four names.
        /// </summary>
        public IFeature TimeRecording => AFeature()
            .AvailableOn(ProductType.GW.V(20, 1, 1, 0), ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Only GW at the X10 level or above; TortaVel never gets this feature.
        /// </summary>
        public IFeature NewItdReports => AFeature()
            .AvailableOn(ProductType.GW.X10)
            .Toggle(ToggleValue.On);

	    /// <summary>
	    /// Lists only a GW version argument and has no TortaVel entry.
	    /// </summary>
	    public IFeature Ticket => AFeature()
	        .AvailableOn(ProductType.GW.V(20, 1, 5, 0))
	        .Toggle(ToggleValue.On);

	    /// <summary>
	    /// Both editions carry version arguments here, four parts each.
	    /// </summary>
	    public IFeature PicassoSearch => AFeature()
	        .AvailableOn(ProductType.GW.V(20, 1, 4, 0), ProductType.TortaVel.V(4, 4, 0, 0))
	        .Toggle(ToggleValue.On);

        /// <summary>
        /// The server capability check comes before the edition check in this chain.
        /// </summary>
        public IFeature DocumentEditing => AFeature()
            .Requires(ServerFeatures.DocumentFileLockDiscarding)
            .AvailableOn(ProductType.GW, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        public IFeature DocumentExtensionChanging => AFeature()
            .AvailableOn(ProductType.GW)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// The two proximity search features share one condition: TortaVel only, with no server
        /// requirement.
        /// </summary>
        public IFeature ProximitySearch => AFeature().AvailableOn(ProductType.TortaVel).Toggle(ToggleValue.On);

        public IFeature ProximitySearchSettableRadius => AFeature().AvailableOn(ProductType.TortaVel).Toggle(ToggleValue.On);

        /// <summary>
        /// Two separate AvailableOn calls: GW at any version, and TortaVel only from 4.3.0.0.
        /// Merging them into one call with both arguments keeps the same editions and version
        /// floors.
        /// </summary>
        public IFeature PermissionConflictChecking => AFeature()
            .AvailableOn(ProductType.GW)
            .AvailableOn(ProductType.TortaVel.V(4, 3, 0, 0))
            .Toggle(ToggleValue.On);

        /// <summary>
        /// The four entries starting here all name both editions with no version argument.
        /// CustomerJourney lists them in the other order.
        /// </summary>
        public IFeature HttpRedirectionFeature => AFeature().AvailableOn(ProductType.GW, ProductType.TortaVel).Toggle(ToggleValue.On);

        public IFeature CustomerJourney => AFeature().AvailableOn(ProductType.TortaVel, ProductType.GW).Toggle(ToggleValue.On);

        public IFeature QRCode => AFeature().AvailableOn(ProductType.GW, ProductType.TortaVel).Toggle(ToggleValue.On);

        public IFeature LanguageSelection => AFeature().AvailableOn(ProductType.GW, ProductType.TortaVel).Toggle(ToggleValue.On);

        /// <summary>
        /// This Requires overload ties the PropertyLoading server capability to GW, so the TortaVel
        /// edition is not held back by that server check.
        /// </summary>
        public IFeature Expenses => AFeature()
            .Requires(ProductType.GW, ServerFeatures.PropertyLoading)
            .AvailableOn(ProductType.GW.V(20, 1, 8, 0), ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Does not repeat the PropertyLoading requirement that Expenses places on GW. Of the three
        /// special expense types, only PerDiem restricts GW to X11.
        /// </summary>
        public IFeature ExpensesSpecialTypesLumpSum => AFeature()
            .AvailableOn(ProductType.GW, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        public IFeature ExpensesSpecialTypesPerDiem => AFeature()
            .AvailableOn(ProductType.GW.X11, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        public IFeature ExpensesSpecialTypesTravel => AFeature()
            .AvailableOn(ProductType.GW, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        public IFeature CustomLoginImages => AFeature()
            .AvailableOn(ProductType.GW, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Gated by a server capability alone, with no edition or platform condition.
        /// </summary>
        public IFeature ProductImages => AFeature()
            .Requires(ServerFeatures.LoadImageForDataObject)
            .Toggle(ToggleValue.On);

        public IFeature ProductCatalog => AFeature()
            .AvailableOn(ProductType.GW.X11, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Same GW version argument as Ticket, plus a TortaVel version argument.
        /// </summary>
        public IFeature OpportunitiesEditFormContainsPositionsWidget => AFeature()
            .AvailableOn(ProductType.GW.V(20, 1, 5, 0), ProductType.TortaVel.V(4, 5, 0, 0))
            .Toggle(ToggleValue.On);

        public IFeature DistributionList => AFeature()
            .AvailableOn(ProductType.GW.X11, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        public IFeature DistributionListEditing => AFeature()
            .AvailableOn(ProductType.GW.X11, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Creation is TortaVel-only, although viewing and editing distribution lists are also
        /// available on GW X11.
        /// </summary>
        public IFeature DistributionListCreation => AFeature()
            .AvailableOn(ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Toggle only, with no edition, platform or server condition.
        /// </summary>
        public IFeature NestedCreation => AFeature()
            .Toggle(ToggleValue.On);

        /// <summary>
        /// GW is given a level name and TortaVel a four-part version argument. The later icon
        /// features follow the same pattern.
        /// </summary>
        public IFeature InterpolatedChartColors => AFeature()
            .AvailableOn(ProductType.GW.X12, ProductType.TortaVel.V(6, 0, 0, 0))
            .Toggle(ToggleValue.On);

        public IFeature FlatAppIcons => AFeature()
            .AvailableOn(ProductType.GW.X11, ProductType.TortaVel.V(5, 0, 0, 0))
            .Toggle(ToggleValue.On);
        
        /// <summary>
        /// Uses the same editions and arguments as PreferRemoteIconImages further down.
        /// </summary>
        public IFeature DuotoneIcons => AFeature()
            .AvailableOn(ProductType.GW.X13, ProductType.TortaVel.V(7, 0, 0, 0))
            .Toggle(ToggleValue.On);

        /// <summary>
        /// The only chain here whose AvailableOn names platforms with version arguments. It has no
        /// product edition condition at all.
        /// </summary>
        public IFeature FieldEmojis => AFeature()
            .AvailableOn(Platform.Windows.V(10, 0, 18362, 0), Platform.Android.V(30, 0, 0, 0), Platform.iOS.V(13, 2, 0, 0))
            .Toggle(ToggleValue.On);

        /// <summary>
        /// GW only, behind the calendar duration calculation capability.
        /// </summary>
        public IFeature HolidaysEdit => AFeature()
            .Requires(ServerFeatures.CalendarDurationCalculation)
            .AvailableOn(ProductType.GW)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Chains three Requires calls, each naming a separate server capability, before the
        /// edition condition.
        /// </summary>
        public IFeature Duplication => AFeature()
            .Requires(ServerFeatures.DataObjectDuplication)
            .Requires(ServerFeatures.DuplicateEndpointReturnsPermissions)
            .Requires(ServerFeatures.CanReferenceUncommittedDataObjects)
            .AvailableOn(ProductType.GW, ProductType.TortaVel)
            .Toggle(ToggleValue.On);


        /// <summary>
        /// Kept on one line, but it has the same shape as the multi-line chains: one server
        /// requirement, GW at X11, and any TortaVel.
        /// </summary>
        public IFeature AddressDuplicateCheck => AFeature().Requires(ServerFeatures.AddressDuplicateCheck).AvailableOn(ProductType.GW.X11, ProductType.TortaVel).Toggle(ToggleValue.On);

        /// <summary>
        /// Chained AvailableOn calls combine an edition condition with a platform condition, so
        /// this needs GW or TortaVel and also Windows. The Debug toggle limits it further to debug
        /// use.
        /// </summary>
        public IFeature WatchSimulator => AFeature()
            .Requires(ServerFeatures.CraftyEndpointSupportsTargetClientFiltering)
            .AvailableOn(ProductType.GW, ProductType.TortaVel)
            .AvailableOn(Platform.Windows)
            .Toggle(ToggleValue.Debug);

        /// <summary>
        /// Shares the server requirement and editions of WatchSimulator. It differs in naming
        /// Android and iOS instead of Windows and in using the On toggle instead of Debug.
        /// </summary>
        public IFeature Watch => AFeature()
            .Requires(ServerFeatures.CraftyEndpointSupportsTargetClientFiltering)
            .AvailableOn(ProductType.GW, ProductType.TortaVel)
            .AvailableOn(Platform.Android, Platform.iOS)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// The platform condition names iOS alone.
        /// </summary>
        public IFeature CallerIdentification => AFeature()
            .AvailableOn(ProductType.TortaVel, ProductType.GW)
            .AvailableOn(Platform.iOS)
            .Toggle(ToggleValue.On);

        public IFeature PreferRemoteIconImages => AFeature()
            .AvailableOn(ProductType.GW.X13, ProductType.TortaVel.V(7, 0, 0, 0))
            .Toggle(ToggleValue.On);

        /// <summary>
        /// TortaVel only, behind the contacts CSV import capability.
        /// </summary>
        public IFeature AddressBookImport => AFeature()
            .Requires(ServerFeatures.ContactsCsvImport)
            .AvailableOn(ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        public IFeature ItdProjectManagement => AFeature()
            .AvailableOn(ProductType.GW, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// GW is given a level name and TortaVel a four-part version argument.
        /// </summary>
        public IFeature ServerSideMobileCockpit => AFeature()
            .AvailableOn(ProductType.GW.X14, ProductType.TortaVel.V(8, 0, 0, 0))
            .Toggle(ToggleValue.On);

	    /// <summary>
	    /// Requires GW or TortaVel and also Android or iOS, so desktop platforms never get this
	    /// feature.
	    /// </summary>
	    public IFeature DesktopShortcuts => AFeature()
	        .AvailableOn(ProductType.GW, ProductType.TortaVel)
	        .AvailableOn(Platform.Android, Platform.iOS)
	        .Toggle(ToggleValue.On);

        /// <summary>
        /// Both editions, behind the sync capability that returns a record count summary.
        /// </summary>
        public IFeature OfflineSyncDetails => AFeature()
            .Requires(ServerFeatures.SyncReturnsRecordCountSummary)
            .AvailableOn(ProductType.GW, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// OfflineDossier near the end returns this property, so that name follows the same
        /// conditions.
        /// </summary>
        public IFeature DossierOfflineSync => AFeature()
            .Requires(ServerFeatures.SyncFeatureDossier)
            .AvailableOn(ProductType.GW, ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Document and email view favorization share one chain shape: the view limit enforcement
        /// capability and GW only.
        /// </summary>
        public IFeature DocumentViewFavorization => AFeature()
            .Requires(ServerFeatures.ServerSideViewLimitEnforcement)
            .AvailableOn(ProductType.GW)
            .Toggle(ToggleValue.On);

        public IFeature EmailViewFavorization => AFeature()
            .Requires(ServerFeatures.ServerSideViewLimitEnforcement)
            .AvailableOn(ProductType.GW)
            .Toggle(ToggleValue.On);

        public IFeature BusinessCardScanning => AFeature().AvailableOn(ProductType.GW, ProductType.TortaVel).Toggle(ToggleValue.On);

        public IFeature TeaserEbidBusinessProfile => AFeature()
            .AvailableOn(ProductType.TortaVel)
            .Toggle(ToggleValue.On);

        /// <summary>
        /// Gated by a server capability alone, with no edition or platform condition.
        /// PushNotifications and EventRegistrationEditing below follow the same pattern.
        /// </summary>
        public IFeature DossierOrdering => AFeature().Requires(ServerFeatures.DossierViaQuery).Toggle(ToggleValue.On);

        public IFeature EventManagement => AFeature()
            .AvailableOn(ProductType.GW)
            .Toggle(ToggleValue.On);

        public IFeature PushNotifications => AFeature().Requires(ServerFeatures.PushNotifications).Toggle(ToggleValue.On);

        public IFeature EventRegistrationEditing => AFeature()
            .Requires(ServerFeatures.SetEventRegistrationStateEndpoint)
            .Toggle(ToggleValue.On);
        
        public IFeature PresentBusinessCard => AFeature()
	        .AvailableOn(ProductType.GW, ProductType.TortaVel)
	        .Toggle(ToggleValue.On);

	    /// <summary>
	    /// Names Windows and Mac with no product edition condition. This is the reverse of
	    /// DesktopShortcuts, which lists only Android and iOS.
	    /// </summary>
	    public IFeature InAppSearchButton => AFeature()
	        .AvailableOn(Platform.Windows, Platform.Mac)
	        .Toggle(ToggleValue.On);

        /// <summary>
        /// Features named by the view models and synchronizers; the ones below without a product or
        /// server condition are decided by their toggle alone, the others are other names for the
        /// features they return.
        /// </summary>
        public IFeature AddressNameBasedFieldCalculation => AFeature().Toggle(ToggleValue.On);

        public IFeature AppIconDownloading => AFeature().Toggle(ToggleValue.On);

        public IFeature AppWhitelisting => AFeature().Toggle(ToggleValue.On);

        public IFeature AutomaticallyAddPermittedContactMethods => AFeature().Toggle(ToggleValue.On);

        public IFeature CombinedMetadataCall => AFeature().Toggle(ToggleValue.On);

        public IFeature DocumentUploadFromSharingAndDragAndDrop => AFeature().Toggle(ToggleValue.On);

        public IFeature FingerprintWhenAppComesToForeground => AFeature().Toggle(ToggleValue.On);

        public IFeature FormattedNotesEditMode => AFeature().Toggle(ToggleValue.On);

        public IFeature ListIconDownloading => AFeature().Toggle(ToggleValue.On);

        public IFeature MandatoryPrimaryLinks => AFeature().Toggle(ToggleValue.On);

        public IFeature OfflineViews => AFeature().Toggle(ToggleValue.On);

        public IFeature SendDeviceIdAtLogin => AFeature().Toggle(ToggleValue.On);

        public IFeature UseSyncFramework => AFeature().Toggle(ToggleValue.On);

        /// <summary>
        /// The developer page is offered in debug builds only.
        /// </summary>
        public IFeature NavigateToDeveloperPageOnNotSupportedServerVersion => AFeature().Toggle(ToggleValue.Debug);

        /// <summary>
        /// Returns the DossierOfflineSync property itself rather than building its own chain.
        /// Giving this name separate rules means replacing the line with an AFeature() chain.
        /// </summary>
        public IFeature OfflineDossier => DossierOfflineSync;

        /// <summary>
        /// Follows BusinessCardScanning, so it is available wherever that property is, on both
        /// editions.
        /// </summary>
        public IFeature OpenCardScannerFromApp => BusinessCardScanning;

        /// <summary>
        /// Follows ParentsWidget and its LinkHierarchyLoading requirement. It does not use the
        /// conditions of PrimaryLinkWidgetOfflineRead or PrimaryLinkWidgetOfflineEdit.
        /// </summary>
        public IFeature PrimaryLinkWidget => ParentsWidget;

        /// <summary>
        /// Create, edit and read all return TimeRecording, so none of them can be switched apart
        /// from the others without its own chain.
        /// </summary>
        public IFeature TimeRecordingCreate => TimeRecording;

        public IFeature TimeRecordingEdit => TimeRecording;

        public IFeature TimeRecordingRead => TimeRecording;

        /// <summary>
        /// The server feature set is passed straight to FeatureSetBase. This class does not store
        /// it or read it directly.
        /// </summary>
        public FeatureSet(IServerFeatureSet serverFeatureSet)
            : base(serverFeatureSet)
        {
        }
    }
}
