/*
 * Defines a fixed catalogue of server capabilities as get-only IServerFeature properties. Each
 * property is built by a fluent chain that starts with AServerFeature(). AvailableOn entries are
 * given Gw or Open, either bare or through FromVersion, and can be narrowed with
 * ThisMajorVersionOnly or ToVersionExcluding. Requires entries tie one feature to another property
 * of the set through a lambda. All chains run as property initializers before the base constructor
 * receives the configuration and session. The constructor body then stores this instance in Set.
 */
using LorleRix.Backend.Server.Configuration;
using LorleRix.Backend.Session;

namespace LorleRix.Backend.Server.Feature
{
    /// <summary>
    /// Each capability is a get-only auto-property with an initializer, so its rule object is
    /// created once per instance and cannot be replaced afterwards; changing when a feature applies
    /// means editing its chain here.
    /// </summary>
    public class ServerFeatureSet : ServerFeatureSetBase, IServerFeatureSet
    {
        #region whitelists
        
        /// <summary>
        /// Gw gets a four-part minimum version while Open is passed bare, with no FromVersion, so
        /// no lower version bound is stated for the Open entry.
        /// </summary>
        public IServerFeature CraftyEndpointSupportsAppWhitelisting { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(18, 1, 2, 8431))
            .AvailableOn(Open);

        /// <summary>
        /// FromVersion is called with three arguments for Gw and four for Open; both forms appear
        /// throughout the class.
        /// </summary>
        public IServerFeature CraftyEndpointSupportsTargetClientFiltering { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(21, 1, 11))
            .AvailableOn(Open.FromVersion(5, 11, 0, 0));
        
        /// <summary>
        /// No AvailableOn or Requires is chained, so no platform or dependency rule is declared for
        /// this feature; it is whatever AServerFeature() yields on its own. LinkJoinViews and
        /// OpportunityPositionGroupCreationViaSync are declared the same way.
        /// </summary>
        public IServerFeature CraftyAppsVersionEndpoint { get; } = AServerFeature();

        #endregion
        
        #region crafty management
        public IServerFeature CraftyIconDownloading { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 1, 0, 0))
            .AvailableOn(Open);
        
        /// <summary>
        /// Uses exactly the same bounds as CraftyAppSettingsEndpoints (Gw 23.1.9, Open 7.9); when
        /// moving one, check whether the other should follow.
        /// </summary>
        public IServerFeature CraftyIconPackageDownloading { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(23, 1, 9, 0))
            .AvailableOn(Open.FromVersion(7, 9, 0, 0));

        public IServerFeature CraftyAppSettingsEndpoints { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(23, 1, 9, 0))
            .AvailableOn(Open.FromVersion(7, 9, 0, 0));

        public IServerFeature CraftyContentPackageEndpoints { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(23, 1, 6, 0))
            .AvailableOn(Open.FromVersion(7, 6, 0, 0));

        #endregion

        #region general data objects

        public IServerFeature LoadImageForDataObject { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 1, 10, 10730))
            .AvailableOn(Open);

        /// <summary>
        /// Declared for Gw only, so nothing here makes it available on Open. DossierViaQuery names
        /// this feature in its Gw-scoped Requires.
        /// </summary>
        public IServerFeature ExcludePrivateForeignRecordsInQuery { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(21, 1, 9, 0));

        public IServerFeature TeamFilterAsQueryFilter { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(21, 1, 14, 0));

        public IServerFeature FormattedTextFieldEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 1, 9, 9570))
            .AvailableOn(Open.FromVersion(7, 7, 0, 0));

        /// <summary>
        /// Only a bare Open entry is chained; no Gw rule is declared.
        /// </summary>
        public IServerFeature PagingOnIntervalDataObjectLists { get; } = AServerFeature()
            .AvailableOn(Open);

        public IServerFeature ManualCommittingOfUncommittedDataObjects { get; } = AServerFeature()
            .AvailableOn(Open.FromVersion(7, 4, 0, 0));

        /// <summary>
        /// Both uncommitted-object features start at Open 6.0, but their Gw bounds differ.
        /// Referencing starts at Gw 24.1.5 and querying at Gw 22.1.0, so a Gw 23 build falls under
        /// the querying bound but not under this one.
        /// </summary>
        public IServerFeature CanReferenceUncommittedDataObjects { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(24, 1, 5, 0))
            .AvailableOn(Open.FromVersion(6, 0, 0, 0));

        public IServerFeature CanQueryUncommittedDataObjects { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(22, 1, 0, 0))
            .AvailableOn(Open.FromVersion(6, 0, 0, 0));

        public IServerFeature LinkJoinViews { get; } = AServerFeature();

        /// <summary>
        /// Bare Gw plus Open from 8.3, while the matching save feature below lists bare Gw alone.
        /// </summary>
        public IServerFeature LoadSyncRecordPermissionsWithDataObjects { get; } = AServerFeature()
            .AvailableOn(Gw)
            .AvailableOn(Open.FromVersion(8, 3, 0, 0));

        public IServerFeature SaveSyncRecordPermissionsWithDataObjects { get; } = AServerFeature()
            .AvailableOn(Gw);

        public IServerFeature CreateSyncRecordSupportsTaggingAsRecentlyUsed { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(24, 1, 4, 0));
        #endregion
        
        #region data object duplication

        public IServerFeature DataObjectDuplication { get; } = AServerFeature()
            .AvailableOn(Open.FromVersion(6, 0, 0, 0))
            .AvailableOn(Gw.FromVersion(22, 1, 0, 0));

        /// <summary>
        /// Both this feature and DuplicateEndpointSupportsIncludePermissionsParameters use Gw
        /// 24.1.4, later than the base duplication bound of 22.1.0. A Gw 23.x build therefore meets
        /// the duplication bound but neither of these two.
        /// </summary>
        public IServerFeature DuplicateEndpointReturnsPermissions { get; } = AServerFeature()
            .AvailableOn(Open.FromVersion(6, 0, 0, 0))
            .AvailableOn(Gw.FromVersion(24, 1, 4, 0));

        public IServerFeature DuplicateEndpointReturnsGuidLinkFieldValues { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(22, 1, 0, 0));

        public IServerFeature DuplicateEndpointSupportsIncludePermissionsParameters { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(24, 1, 4, 0));

        #endregion

        #region aggregation

        public IServerFeature AggregationCastsValuesToDecimal { get; } = AServerFeature()
            .AvailableOn(Open);
        #endregion

        #region viewContent
        public IServerFeature ViewContentFiltering { get; } = AServerFeature()
            .AvailableOn(Gw)
            .AvailableOn(Open.FromVersion(9, 1, 0, 0));
        #endregion

        #region Recurrence endpoints
        public IServerFeature RecurrenceEndpoints { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(25, 1, 10, 0))
            .AvailableOn(Open.FromVersion(10, 0, 0, 0));
        #endregion
        
        #region formatPhoneNumber endpoint
        /// <summary>
        /// The Gw 25 line is given its own start at 25.2.1 and is limited by ThisMajorVersionOnly.
        /// A separate open-ended entry begins at 26.1.1, so each major line carries its own
        /// minimum. The same paired shape appears in the ticket, currency, countries, invitation
        /// and event features below.
        /// </summary>
        public IServerFeature FormatPhoneNumberEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(25, 2, 1).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(26, 1, 1))
            .AvailableOn(Open.FromVersion(10, 1, 0, 0));
        #endregion

        #region data object journal endpoint
        public IServerFeature DataObjectJournalEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(26, 1, 5));
        #endregion

        #region contact endpoints
        public IServerFeature AddressDuplicateCheck { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 1, 10, 0))
            .AvailableOn(Open.FromVersion(5, 0, 0, 0));

        public IServerFeature GuessGenderEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(22, 1, 10, 0))
            .AvailableOn(Open.FromVersion(6, 10, 0, 0));

        /// <summary>
        /// The Gw bound has a fourth component (10750). The companion
        /// GetMultipleSalutationsByCountryEndpoint below has only a Gw entry from 22.1.10 and no
        /// Open entry.
        /// </summary>
        public IServerFeature GetSingleSalutationByCountryEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 2, 0, 10750))
            .AvailableOn(Open.FromVersion(6, 10, 0, 0));

        public IServerFeature GetMultipleSalutationsByCountryEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(22, 1, 10, 0));

        public IServerFeature GuessGenderAndSalutationEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 1, 0))
            .AvailableOn(Open.FromVersion(3, 1, 0, 0));

        public IServerFeature GuessSalutationByFieldsEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(22, 1, 10, 0))
            .AvailableOn(Open.FromVersion(9, 5, 0, 0));

        /// <summary>
        /// Open only, from 5.11; no Gw entry is chained.
        /// </summary>
        public IServerFeature ContactsCsvImport { get; } = AServerFeature()
            .AvailableOn(Open.FromVersion(5, 11, 0, 0));
        
        public IServerFeature UvzEndpoints { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(23, 1, 11))
            .AvailableOn(Open.FromVersion(8, 3, 0, 0));
        
        public IServerFeature ActivateDeactivateContactPersons { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(24, 1, 5, 0))
            .AvailableOn(Open.FromVersion(8, 7, 0, 0));

        public IServerFeature ListEndpointsSupportIncludingDeactivatedContacts { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(24, 1, 6, 0))
            .AvailableOn(Open.FromVersion(8, 6, 0, 0));
        #endregion

        #region conflict checking
        public IServerFeature ConflictCheckingThroughSmartSearch { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 1, 4, 10670))
            .AvailableOn(Open.FromVersion(4, 3, 0, 0));
        #endregion

        #region calendar
        public IServerFeature CalendarViews { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(23, 1, 7, 0))
            .AvailableOn(Open.FromVersion(7, 7, 0, 0));

        public IServerFeature CalendarDurationCalculation { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(22, 1, 1, 0));
        #endregion

        #region documents/ files
        public IServerFeature UsesFileExtensionHeaderWhenUploading { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(18, 1, 2, 0))
            .AvailableOn(Open);

        /// <summary>
        /// UsesFileExtensionHeaderWhenUploading above starts at Gw 18.1.2 with bare Open. This
        /// feature starts at Gw 24.0.0 and Open 9.6, so between those bounds the first meets its
        /// rule and this one does not.
        /// </summary>
        public IServerFeature SupportsEmptyFileExtensionHeader { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(24, 0, 0, 0))
            .AvailableOn(Open.FromVersion(9, 6, 0, 0));

        public IServerFeature DocumentFileLockDiscarding { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 2, 0, 0))
            .AvailableOn(Open.FromVersion(4, 4, 0, 0));
        #endregion

        #region email
        public IServerFeature EmailEndpointCanExcludeAttachments { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(24, 1, 8, 0));
        #endregion

        #region events
        /// <summary>
        /// Both entries are Gw: the 23 line from 23.2.9, limited by ThisMajorVersionOnly, and an
        /// open-ended entry from 24.1.9. No Open entry is chained.
        /// </summary>
        public IServerFeature SetEventRegistrationStateEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(23, 2, 9, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(24, 1, 9, 0));
        #endregion

        #region leads
        public IServerFeature ConvertLeadIntoOpportunityEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(23, 1, 0))
            .AvailableOn(Open.FromVersion(8, 6, 0, 0));
        #endregion

        #region products & categories
        public IServerFeature AvailableProductsEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw);
        
        /// <summary>
        /// The base AvailableProductsEndpoint is bare Gw, while its where-filter support starts at
        /// Gw 24.1.6, so older Gw builds meet only the former.
        /// </summary>
        public IServerFeature AvailableProductsEndpointSupportsWhereFilter { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(24, 1, 6));
        
        public IServerFeature ProductPricesEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(25, 1, 9));
        #endregion
        
        #region tickets
        public IServerFeature TicketServiceAgreementSearch { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(22, 2, 7).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(23, 1, 7));

        public IServerFeature TicketHotlineTimesCalculationEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(22, 2, 9).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(23, 1, 9));
        #endregion

        #region users
        public IServerFeature LicensedModulesInUserSelf { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(18, 1, 6, 0))
            .AvailableOn(Open.FromVersion(4, 6, 0, 0));
        #endregion

        #region metadata
        /// <summary>
        /// Has three entries: Gw 19 from 19.2.1 limited to that major line, Gw from 20.1.1, and
        /// Open from 4.3. SyncReturnsCurrentMaxJournalId and WebAppLazyApiAccess share this split,
        /// with a fourth component on each Gw bound.
        /// </summary>
        public IServerFeature PropertyLoading { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 2, 1, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(20, 1, 1))
            .AvailableOn(Open.FromVersion(4, 3, 0, 0));

        public IServerFeature MetadataEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(18, 1, 5, 8461))
            .AvailableOn(Open.FromVersion(4, 0, 0, 0));

        public IServerFeature SuggestValuesWithRawValuesInMetadata { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 1, 10, 0));

        /// <summary>
        /// Every entry is limited by ThisMajorVersionOnly and none is open-ended, unlike the paired
        /// lists elsewhere in the class. The 19 entry starts at 19.1.13, while 20 through 24 start
        /// at x.0.0.0. Nothing here names a major line after 24; covering one needs another entry.
        /// </summary>
        public IServerFeature MetadataEndpointsSupportsTreeSuggestParameter { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 1, 13, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(20, 0, 0, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(21, 0, 0, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(22, 0, 0, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(23, 0, 0, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(24, 0, 0, 0).ThisMajorVersionOnly());

        /// <summary>
        /// Has no AvailableOn of its own; its only rule is a Requires lambda that reads
        /// MultipleLinkRoles from the set it is handed. That property is declared further down.
        /// LinkDeletionWithRoles and LinkQueryingWithRoles depend on the same property.
        /// </summary>
        public IServerFeature MultipleLinkRolesInMetadata { get; } = AServerFeature()
            .Requires(set => set.MultipleLinkRoles);
        
        public IServerFeature DatabaseListLoading { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 1, 2, 0));
        
        public IServerFeature PermissionOwnerContainsClientDisplayName { get; } = AServerFeature()
            .AvailableOn(Open);

        /// <summary>
        /// Gw 21 from 21.2.11, limited to that major line, then open-ended from 22.1.11; no Open
        /// entry.
        /// </summary>
        public IServerFeature CurrencySettings { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(21, 2, 11, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(22, 1, 11, 0));

        public IServerFeature CountriesEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(22, 2, 7).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(23, 1, 7))
            .AvailableOn(Open.FromVersion(5, 5, 0, 0));

        /// <summary>
        /// Bare Gw only; no Open entry is chained.
        /// </summary>
        public IServerFeature SyncInfoEndpoint { get; } = AServerFeature()
            .AvailableOn(Gw);
        #endregion

        #region dossier list mappings
            public IServerFeature DossierSettingsEndpointSupportsMixedListMappings { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(19, 1, 3, 0))
                .AvailableOn(Open.FromVersion(3, 3, 0, 0));
        #endregion

        #region search column loading with metadata
            public IServerFeature MetadataEndpointReturnsSearchColumns { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(19, 1, 5, 0))
                .AvailableOn(Open.FromVersion(4, 0, 0, 0));
        #endregion
        
        #region permission owner lists
        
        public IServerFeature SupportsPermissionOwnerListsContainingGrantedObjectTypeRights { get; } = AServerFeature()
            .AvailableOn(Gw);
        #endregion

        #region user invitations

        public IServerFeature SupportsUserPrefixedInvitationStatuses { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(22, 2, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(23, 1, 0));

        public IServerFeature SupportsUninvitingInternalExchangeSyncOwners { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(25, 2, 2).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(26, 1, 2));
        #endregion
        
        #region link (creation)
            /// <summary>
            /// Open only, from 4.7. Three features (MultipleLinkRolesInMetadata,
            /// LinkDeletionWithRoles, LinkQueryingWithRoles) name this property in their Requires
            /// lambdas, so check them when changing this bound.
            /// </summary>
            public IServerFeature MultipleLinkRoles { get; } = AServerFeature()
                .AvailableOn(Open.FromVersion(4, 7, 0, 0));
            
            public IServerFeature LinkCreationWithRoles { get; } = AServerFeature()
                .AvailableOn(Open);
        #endregion

        #region links (deletion)
            public IServerFeature LinkDeletionWithRoles { get; } = AServerFeature()
                .Requires(set => set.MultipleLinkRoles);
        #endregion

        #region links (querying)
        
        public IServerFeature LinkQueryingWithRoles { get; } = AServerFeature()
            .Requires(set => set.MultipleLinkRoles);
        
        /// <summary>
        /// Only a bare Open entry; no Gw rule is declared.
        /// </summary>
        public IServerFeature IsLinkedToWhereSupportsDirection { get; } = AServerFeature()
            .AvailableOn(Open);
            
        #endregion
        
        #region link querying
            public IServerFeature LinkHierarchyLoading { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(18, 1, 5, 0))
                .AvailableOn(Open.FromVersion(4, 7, 0, 0));
        #endregion
        
        #region link (listing)
            public IServerFeature LinkListEndpoint { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(23, 1, 9, 0))
                .AvailableOn(Open.FromVersion(6, 11, 0, 0));
            
            /// <summary>
            /// Bare Gw only, although LinkListEndpoint just above has versioned Gw and Open
            /// entries.
            /// </summary>
            public IServerFeature LinkListEndpointSupportsDirection { get; } = AServerFeature()
                .AvailableOn(Gw);
        #endregion

        #region sync
        public IServerFeature OpenSyncOffline { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 0, 0, 0))
            .AvailableOn(Open.FromVersion(3, 0, 0, 0));

        /// <summary>
        /// Gw only, from 20.1.4, while SyncReturnsLinkRoles below is Open only, from 4.9.
        /// </summary>
        public IServerFeature SyncReturnsPrimaryLinkParents { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 1, 4, 0));

        public IServerFeature SyncReturnsLinkRoles { get; } = AServerFeature()
        .AvailableOn(Open.FromVersion(4, 9, 0, 0));

            public IServerFeature SyncReturnsCurrentMaxJournalId { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(19, 2, 1, 9641).ThisMajorVersionOnly())
                .AvailableOn(Gw.FromVersion(20, 1, 1, 10641))
                .AvailableOn(Open.FromVersion(4, 2, 0, 0));

            public IServerFeature SyncFeatureSettings { get; } = AServerFeature()
                .AvailableOn(Open.FromVersion(4, 7, 0, 0))
                .AvailableOn(Gw.FromVersion(19, 1, 11, 0));

            /// <summary>
            /// Lists the Open entry first, then Gw 19 from 19.2.7 limited to that major line, then
            /// Gw from 20.1.7 onward.
            /// </summary>
            public IServerFeature ServerSideViewLimitEnforcement { get; } = AServerFeature()
                .AvailableOn(Open.FromVersion(4, 7, 0, 0))
                .AvailableOn(Gw.FromVersion(19, 2, 7, 0).ThisMajorVersionOnly())
                .AvailableOn(Gw.FromVersion(20, 1, 7, 0));

            public IServerFeature SyncFeatureLinks { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(19, 1, 10, 0))
                .AvailableOn(Open.FromVersion(3, 10, 0, 0));

            public IServerFeature SyncFeatureViews { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(19, 1, 10, 0))
                .AvailableOn(Open.FromVersion(3, 10, 0, 0));
        
            public IServerFeature SyncFeatureRebateAndPriceLists { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(20, 1, 11, 0));
        
            /// <summary>
            /// Shares its Gw bound of 22.1.5 with SyncReturnsRecordCountSummary below, but the Open
            /// bounds differ: 6.6 here against 6.5 there.
            /// </summary>
            public IServerFeature SyncFeatureDossier { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(22, 1, 5, 0))
                .AvailableOn(Open.FromVersion(6, 6, 0, 0));

            public IServerFeature SyncReturnsRecordCountSummary { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(22, 1, 5, 0))
                .AvailableOn(Open.FromVersion(6, 5, 0, 0));

            public IServerFeature SyncReturnsSyncRecordPermissionsForExchangeSyncRecords { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(19, 1, 4, 0));
        #endregion
        
        #region dossier positiongroup creation
            /// <summary>
            /// Built with no chained rules, like CraftyAppsVersionEndpoint.
            /// </summary>
            public IServerFeature OpportunityPositionGroupCreationViaSync { get; } = AServerFeature();

            /// <summary>
            /// Pairs a versioned Gw entry from 25.1.10 with a bare Open entry.
            /// </summary>
            public IServerFeature SyncAllowsLeads { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(25, 1, 10, 0))
                .AvailableOn(Open);
        #endregion
            
        #region smart tags

        public IServerFeature DataObjectAttachedTags { get; } = AServerFeature()
            .AvailableOn(Open.FromVersion(1,4,0,0).ToVersionExcluding(9,0));
        
        public IServerFeature SmartTags { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(25, 1, 0, 0))
            .AvailableOn(Open.FromVersion(9, 0, 0, 0));

        public IServerFeature SmartTagIcons { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(25, 1, 0, 0));
        #endregion
        
        #region LazyApiAccess Web App
            /// <summary>
            /// The two Gw bounds, with their fourth components, are identical to those of
            /// SyncReturnsCurrentMaxJournalId. The Open start differs: 4.1 here against 4.2 there.
            /// </summary>
            public IServerFeature WebAppLazyApiAccess { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(19, 2, 1, 9641).ThisMajorVersionOnly()) //19.x version, this would exclude versions < 19.2
                .AvailableOn(Gw.FromVersion(20, 1, 1, 10641))
                .AvailableOn(Open.FromVersion(4, 1, 0, 0));
        #endregion

        #region corporate group dossier
            /// <summary>
            /// Gw only, from 19.1.4; no Open entry.
            /// </summary>
            public IServerFeature CorporateGroupDossier { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(19, 1, 4, 0));
        #endregion

        #region hierarchical dossier collections
            /// <summary>
            /// Bare Gw, Open from 5.10; DossierCategoryField below lists bare Gw alone.
            /// </summary>
            public IServerFeature CollectionDossierSupportsTypeFiltering { get; } = AServerFeature()
                .AvailableOn(Gw)
                .AvailableOn(Open.FromVersion(5, 10, 0, 0));

            public IServerFeature DossierCategoryField { get; } = AServerFeature()
                .AvailableOn(Gw);

        #endregion
        #region server side dossier query
        /// <summary>
        /// This is the only Requires call in the class given a platform argument. It pairs Gw with
        /// a lambda reading ExcludePrivateForeignRecordsInQuery, which is itself declared for Gw
        /// from 21.1.9 only. Every other Requires call passes the lambda alone.
        /// </summary>
        public IServerFeature DossierViaQuery { get; } = AServerFeature()
            .AvailableOn(Gw)
            .Requires(Gw, set => set.ExcludePrivateForeignRecordsInQuery)
            .AvailableOn(Open);

        public IServerFeature DossierQuerySupportsNoLinkColumnsFlag { get; } = AServerFeature()
            .AvailableOn(Open.FromVersion(6, 3, 0, 0));

        /// <summary>
        /// Gw from 24.1.8 and Open from 7.8; DossierQuerySupportsNoLinkColumnsFlag above has an
        /// Open entry only.
        /// </summary>
        public IServerFeature IsInDossierQueryFilter { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(24, 1, 8, 0))
            .AvailableOn(Open.FromVersion(7, 8, 0, 0));
         #endregion

        #region auto login
        /// <summary>
        /// Gw only, with a four-part bound whose last component is 9001.
        /// </summary>
        public IServerFeature AutoLoginPrivilegedOperation { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 1, 0, 9001));
        #endregion

        #region content grabber privileged operation
        public IServerFeature ContentGrabberPrivilegedOperation { get; } = AServerFeature()
            .AvailableOn(Gw);
        #endregion

        #region report export
            /// <summary>
            /// Gw 21 from 21.2.4 limited to that major line, then open-ended from 22.1.4; no Open
            /// entry.
            /// </summary>
            public IServerFeature ReportEndpointSupportsExportOptions { get; } = AServerFeature()
                .AvailableOn(Gw.FromVersion(21, 2, 4, 0).ThisMajorVersionOnly())
                .AvailableOn(Gw.FromVersion(22, 1, 4, 0));
        #endregion
        
        #region Authserver
            public IServerFeature AuthServer { get; } = AServerFeature()
                .AvailableOn(Open.FromVersion(6, 10, 0, 0))
                .AvailableOn(Gw.FromVersion(23, 1, 10, 0));

            /// <summary>
            /// AuthServer above starts at Gw 23.1.10. Its session endpoints start later within the
            /// 23 line, at 23.2.2 limited by ThisMajorVersionOnly, then open-ended from 24.1.2,
            /// with Open from 8.2.
            /// </summary>
            public IServerFeature AuthServerSessionManagementEndpoints { get; } = AServerFeature()
                .AvailableOn(Open.FromVersion(8, 2, 0, 0))
                .AvailableOn(Gw.FromVersion(23, 2, 2, 0).ThisMajorVersionOnly())
                .AvailableOn(Gw.FromVersion(24, 1, 2, 0));
        
            /// <summary>
            /// Declares no platform entry of its own and is tied to AuthServer through Requires.
            /// The lambda parameter is named serverFeatureSet here, where the other Requires
            /// lambdas use set.
            /// </summary>
            public IServerFeature OAuth { get; } = AServerFeature()
                .Requires(serverFeatureSet => serverFeatureSet.AuthServer);
        #endregion
        
        #region Push notifications
        
            /// <summary>
            /// Open from 8.8 and Gw from 25.1.0; no narrowing is applied to either entry.
            /// </summary>
            public IServerFeature PushNotifications { get; } = AServerFeature()
                .AvailableOn(Open.FromVersion(8, 8, 0, 0))
                .AvailableOn(Gw.FromVersion(25, 1, 0, 0));
        
        #endregion
        
        /// <summary>
        /// Passes the configuration and session unchanged to the base constructor. In C#, the
        /// property initializers above run before that base constructor and this body runs after
        /// it. Every feature object therefore exists when Set is assigned, but during the base
        /// constructor Set has not yet been assigned here.
        /// </summary>
        public ServerFeatureSet(IServerConfiguration serverConfiguration, IBackendSession backendSession) : base(serverConfiguration, backendSession)
        {
            // Set is not declared in this class; assigning it to this instance is the last step of
            // construction.
            Set = this;
        }
    }
}
