namespace DorvaLin.Core.Base.Feature
{
    /// <summary>
    /// Every switch is an IFeature, so callers ask IsAvailable instead of reading flags.
    /// </summary>
    public interface IFeatureSet
    {
        IFeature TagAsRecentlyUsed { get; }

        IFeature UploadPhoto { get; }

        IFeature DocumentUpload { get; }

        IFeature Maps { get; }

        IFeature RefreshCockpit { get; }

        IFeature OpportunitiesEdit { get; }

        /// <summary>
        /// Used alongside OpportunitiesEdit for editing positions while offline.
        /// </summary>
        IFeature OpportunityPositionOfflineEdit { get; }

        /// <summary>
        /// OpportunityPositionGroupsOfflineCreate below covers offline creation of these groups.
        /// </summary>
        IFeature OpportunityPositionGroups { get; }

        /// <summary>
        /// True, in case the ability to create opportunity position groups should be available during offline mode
        /// </summary>
        IFeature OpportunityPositionGroupsOfflineCreate { get; }

        IFeature Receipts { get; }

        IFeature LastLogin { get; }

        /// <summary>
        /// Gates permission owners listed per object type.
        /// </summary>
        IFeature PermissionOwnersByObjectTypeFeature { get; }

        IFeature ParentsWidget { get; }

        /// <summary>
        /// True, in case the primary link widget's data should be available during offline mode
        /// </summary>
        IFeature PrimaryLinkWidgetOfflineRead { get; }

        /// <summary>
        /// True, in case the ability to edit/set the primary link widget's data should be available during offline mode
        /// </summary>
        IFeature PrimaryLinkWidgetOfflineEdit { get; }

        /// <summary>
        /// Gates automatic number generation for new records.
        /// </summary>
        IFeature AutoNumberGeneration { get; }

        /// <summary>
        /// Gates crash reporting; ISettings.AutoSendCrashReports holds the user's choice for it.
        /// </summary>
        IFeature CrashReporting { get; }

        IFeature ReadTagsFeature { get; }

        IFeature EditTagsFeature { get; }

        IFeature AddressImageLoading { get; }

        IFeature UploadContactImageFeature { get; }

        IFeature ItdApps { get; }

        /// <summary>
        /// Add (legacy) support for system where "Product" block is only visible for address Xrm types
        /// </summary>
        IFeature Product { get; }

        /// <summary>
        /// Add support for a collection of specific dossier info blocks
        /// </summary>
        IFeature CollectionDossier { get; }

        /// <summary>
        /// Tells, if the user should be asked to the particular existing/creatable type in case of an ambiguity
        /// on what he wants to create/browse for. If true, the user will only be asked in case that his last opened or
        /// browsed list type was not the one he now wants to create/browse for.
        /// </summary>
        IFeature RememberCollectionDossierType { get; }

        /// <summary>
        /// The offline switches further down, such as OfflineSyncDetails, sit alongside this one.
        /// </summary>
        IFeature OfflineFeature { get; }
        /// <summary>
        /// Documents are read from offline storage first when this feature is available.
        /// </summary>
        IFeature FavorOfflineStoredDocumentFiles { get; }
        /// <summary>
        /// Document uploads are postponed rather than sent at once when this feature is available.
        /// </summary>
        IFeature DeferredDocumentUploading { get; }

        /// <summary>
        /// True, in case we should are aware of the offline-view listing window size limit on the server side
        /// </summary>
        IFeature OfflineViewLimitOnServerSide { get; }

        /// <summary>
        /// True, if the app uses the new feature (introduced with "S3") where a web link can be opened in a webview (browser-like)
        /// </summary>
        IFeature HttpRedirectionFeature { get; }

        /// <summary>
        /// Each of the following gates one app area as a whole.
        /// </summary>
        IFeature CustomerJourney { get; }
        IFeature TimeRecording { get; }
        IFeature FormattedFieldEditing { get; }
        IFeature NewItdReports { get; }
        IFeature Ticket { get; }
        /// <summary>
        /// The ExpensesSpecialTypes switches below add the special expense types.
        /// </summary>
        IFeature Expenses { get; }

        /// <summary>
        /// True, in case the app makes use of the "LumpSum" settings property type
        /// </summary>
        IFeature ExpensesSpecialTypesLumpSum { get; }

        /// <summary>
        /// True, in case the app makes use of the "PerDiem" settings property type
        /// </summary>
        IFeature ExpensesSpecialTypesPerDiem { get; }

        /// <summary>
        /// True, in case the app makes use of the "Travel" settings property type
        /// </summary>
        IFeature ExpensesSpecialTypesTravel { get; }

        /// <summary>
        /// Gates a separate search mode named by this property.
        /// </summary>
        IFeature PicassoSearch { get; }

        /// <summary>
        /// DocumentExtensionChanging adds extension changes on top of this feature.
        /// </summary>
        IFeature DocumentEditing { get; }

        /// <summary>
        /// True, in case the ability to change the extension of a document before upload or editing should be enabled
        /// </summary>
        IFeature DocumentExtensionChanging { get; }

        /// <summary>
        /// The settable radius switch adds a user-chosen search distance on top of proximity
        /// search.
        /// </summary>
        IFeature ProximitySearch { get; }
        IFeature ProximitySearchSettableRadius { get; }

        /// <summary>
        /// True, in case we shouldn't edit or save anything which potentially destroys the permission consistency
        /// </summary>
        IFeature PermissionConflictChecking { get; }

        /// <summary>
        /// Controls whether the QR Code scanning feature is available. This will also include the top menu button that launches the Scan Tool
        /// </summary>
        IFeature QRCode { get; }

        /// <summary>
        /// True, in case the device login view should make use of custom images for screen 4 and 6
        /// </summary>
        IFeature CustomLoginImages { get; }

        /// <summary>
        /// Gates product images, used together with ProductCatalog.
        /// </summary>
        IFeature ProductImages { get; }

        IFeature ProductCatalog { get; }

        /// <summary>
        /// True, if the opportunity edit form should contain the opportunity position widget
        /// </summary>
        IFeature OpportunitiesEditFormContainsPositionsWidget { get; }

        /// <summary>
        /// True, in case the app is able to handle distribution lists
        /// </summary>
        IFeature DistributionList { get; }

        /// <summary>
        /// True, in case the app is able to create distribution lists
        /// </summary>
        IFeature DistributionListCreation { get; }

        /// <summary>
        /// True, in case the app is able to edit distribution lists
        /// </summary>
        IFeature DistributionListEditing { get; }

        /// <summary>
        /// True, in case the appropriate settings property was defined by the server and available
        /// </summary>
        IFeature FlatAppIcons { get; }

        /// <summary>
        /// True, in case the appropriate settings property was defined by the server and available
        /// </summary>
        IFeature DuotoneIcons { get; }

        /// <summary>
        /// Gates the duplicate check when addresses are saved.
        /// </summary>
        IFeature AddressDuplicateCheck { get; }

        /// <summary>
        /// True, in case the displaying of remote icon images should take precedence over some app-builtin icons
        /// </summary>
        IFeature PreferRemoteIconImages { get; }
        /// <summary>
        /// Gates the project management area.
        /// </summary>
        IFeature ItdProjectManagement { get; }

        /// <summary>
        /// True, in case the data provider should use server rendered api for app cockpit 
        /// </summary>
        IFeature ServerSideMobileCockpit { get; }

        /// <summary>
        /// True in case the address book import should be possible
        /// </summary>
        IFeature AddressBookImport { get; }

        /// <summary>
        /// Its last run is recorded in IApplicationStates.LastDesktopShortcutConfigurationTag.
        /// </summary>
        IFeature DesktopShortcuts { get; }

        /// <summary>
        /// True, if the in-browser implementation watch simulator should be offered to the user
        /// </summary>
        IFeature WatchSimulator { get; }

        /// <summary>
        /// Gates the watch area; WatchSimulator offers the browser-based version.
        /// </summary>
        IFeature Watch { get; }

        /// <summary>
        /// True, in case the caller id should be available; includes checks for offline mode.
        /// </summary>
        IFeature CallerIdentification { get; }

        /// <summary>
        /// True, in case the user can enable/disable offline sync of the different dossier types in offline settings
        /// and wants to see a sync summary
        /// </summary>
        IFeature DossierOfflineSync { get; }

        /// <summary>
        /// True, in case the ability to view the offline sync details should be available during offline mode
        /// </summary>
        IFeature OfflineSyncDetails { get; }

        /// <summary>
        /// Each of these two gates favouriting of its own view type.
        /// </summary>
        IFeature DocumentViewFavorization { get; }
        IFeature EmailViewFavorization { get; }

        /// <summary>
        /// True, if language selection on login view and settings should be available
        /// </summary>
        IFeature LanguageSelection { get; }

        /// <summary>
        /// Gates scanning of business cards.
        /// </summary>
        IFeature BusinessCardScanning { get; }

        /// <summary>
        /// True, in case the teaser e-bid project business profile view should be available
        /// </summary>
        IFeature TeaserEbidBusinessProfile { get; }

        /// <summary>
        /// True, if the server offers the document ordering API and is able to create ordered document files
        /// </summary>
        IFeature DossierOrdering { get; }

        /// <summary>
        /// True, if the server is able to create new contact persons from within the parent company view's widget
        /// </summary>
        IFeature NestedCreation { get; }

        /// <summary>
        /// True, in case the chart view should have an interpolated coloring
        /// </summary>
        IFeature InterpolatedChartColors { get; }

        /// <summary>
        /// True, in case we should render emojis for fields and buttons
        /// </summary>
        IFeature FieldEmojis { get; }

        /// <summary>
        /// True, in case the behavior is available to edit the holiday list (if the user permits it)
        /// </summary>
        IFeature HolidaysEdit { get; }

        /// <summary>
        /// True, in case the capability/behavior is available to duplicate dossiers
        /// </summary>
        IFeature Duplication { get; }

        /// <summary>
        /// True, in case the capability/behavior is available to manage events (incl. registration details)
        /// </summary>
        IFeature EventManagement { get; }

        /// <summary>
        /// True, in case the server supports push notifications for opportunities and calendar records
        /// </summary>
        IFeature PushNotifications { get; }

        /// <summary>
        /// True, in case the edit dialog of event registration should be available
        /// </summary>
        IFeature EventRegistrationEditing { get; }

        /// <summary>
        /// True, if the app should show the "Present" action below the business card view
        /// </summary>
        IFeature PresentBusinessCard { get;  }

        /// <summary>
        /// Enables the "in-app" web browser search actions (eg. web page, social media, company register, ...)
        /// </summary>
        IFeature InAppSearchButton { get; }
    
        IFeature AddressNameBasedFieldCalculation { get; }

        IFeature AppIconDownloading { get; }

        IFeature AppWhitelisting { get; }

        IFeature AutomaticallyAddPermittedContactMethods { get; }

        IFeature CombinedMetadataCall { get; }

        IFeature DocumentUploadFromSharingAndDragAndDrop { get; }

        IFeature FingerprintWhenAppComesToForeground { get; }

        IFeature FormattedNotesEditMode { get; }

        IFeature ListIconDownloading { get; }

        IFeature MandatoryPrimaryLinks { get; }

        IFeature NavigateToDeveloperPageOnNotSupportedServerVersion { get; }

        IFeature OfflineDossier { get; }

        IFeature OfflineViews { get; }

        IFeature OpenCardScannerFromApp { get; }

        IFeature PrimaryLinkWidget { get; }

        IFeature SendDeviceIdAtLogin { get; }

        IFeature TimeRecordingCreate { get; }

        IFeature TimeRecordingEdit { get; }

        IFeature TimeRecordingRead { get; }

        IFeature UseSyncFramework { get; }
    }
}
