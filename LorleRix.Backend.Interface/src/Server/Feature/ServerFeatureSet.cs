/*
 * Declares which client features the connected server supports, each as a rule over server type
 * and version. Every property is built once by AServerFeature. It then either lists, through
 * chained AvailableOn calls, the server types and minimum versions it is available on, or uses
 * Requires to depend on another feature of this set. A bare Gw or Open entry carries no version.
 */
using LorleRix.Backend.Interface.Server.Provider;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Interface.Server.Feature
{
    public class ServerFeatureSet : ServerFeatureSetBase, IServerFeatureSet
    {
        public IServerFeature LicensedModulesInUserSelf { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(18, 1, 6, 0))
            .AvailableOn(Open.FromVersion(4, 6, 0, 0));

        /// <summary>
        /// The 19.2.1 entry is limited with ThisMajorVersionOnly, so versions from 20.1.1 are
        /// covered by a second entry.
        /// </summary>
        public IServerFeature PropertyLoading { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 2, 1, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(20, 1, 1, 0));

        public IServerFeature SuggestValuesWithRawValuesInMetadata { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 1, 10, 0));

        public IServerFeature StringTreeSuggestValuesInMetadata { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 1, 13, 0));

        /// <summary>
        /// Follows MultipleLinkRoles, so it resolves to the Open 4.7 rule and yields false while
        /// Set is unassigned.
        /// </summary>
        public IServerFeature MultipleLinkRolesInMetadata { get; } = AServerFeature()
            .Requires(set => set.MultipleLinkRoles);

        public IServerFeature MultipleLinkRoles { get; } = AServerFeature()
            .AvailableOn(Open.FromVersion(4, 7, 0, 0));

        public IServerFeature LinkCreationWithRoles { get; } = AServerFeature()
            .AvailableOn(Open);

        public IServerFeature LinkDeletionWithRoles { get; } = AServerFeature()
            .Requires(set => set.MultipleLinkRoles);

        public IServerFeature LinkQueryingWithRoles { get; } = AServerFeature()
            .Requires(set => set.MultipleLinkRoles);

        public IServerFeature PrimaryLinkLoading { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(18, 1, 5, 0));

        public IServerFeature SyncReturnsPrimaryLinkParents { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 1, 4, 0));

        public IServerFeature SyncReturnsLinkRoles { get; } = AServerFeature()
            .AvailableOn(Open.FromVersion(4, 9, 0, 0));

        /// <summary>
        /// Same two-entry Gw pattern as PropertyLoading, with a non-zero fourth component.
        /// </summary>
        public IServerFeature DataObjectSavingWithoutQuickSync { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 2, 1, 9641).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(20, 1, 1, 10641));

        public IServerFeature DocumentViewFavorization { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 2, 7, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(20, 1, 7, 0));

        public IServerFeature SyncSettings { get; } = AServerFeature()
            .AvailableOn(Open.FromVersion(4, 7, 0, 0))
            .AvailableOn(Gw.FromVersion(19, 1, 11, 0));

        /// <summary>
        /// Combines an Open minimum with the two-entry Gw pattern.
        /// </summary>
        public IServerFeature ServerSideViewLimitEnforcement { get; } = AServerFeature()
            .AvailableOn(Open.FromVersion(4, 7, 0, 0))
            .AvailableOn(Gw.FromVersion(19, 2, 7, 0).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(20, 1, 7, 0));

        public IServerFeature HostedWebApps { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 2, 0, 0))
            .AvailableOn(Open.FromVersion(4, 0, 0, 0));

        public IServerFeature WebAppLazyApiAccess { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 2, 1, 9641).ThisMajorVersionOnly())
            .AvailableOn(Gw.FromVersion(20, 1, 1, 10641))
            .AvailableOn(Open.FromVersion(4, 1, 0, 0));

        public IServerFeature CorporateGroupDossier { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(19, 1, 4, 0));

        /// <summary>
        /// Has only a Gw entry, with no version given.
        /// </summary>
        public IServerFeature CollectionDossierSupportsTypeFiltering { get; } = AServerFeature()
            .AvailableOn(Gw);

        public IServerFeature ConflictCheckingThroughSmartSearch { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 1, 4, 10670))
            .AvailableOn(Open.FromVersion(4, 3, 0, 0));

        /// <summary>
        /// Mixes a Gw minimum with an Open entry that has no version.
        /// </summary>
        public IServerFeature UsesFileExtensionHeaderWhenUploading { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(18, 1, 2, 0))
            .AvailableOn(Open);

        public IServerFeature LoadImageForDataObject { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 1, 10, 10730));

        public IServerFeature AddressDuplicateCheck { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 1, 10, 0))
            .AvailableOn(Open.FromVersion(5, 0, 0, 0));

        /// <summary>
        /// Has only an Open entry; no Gw rule is listed.
        /// </summary>
        public IServerFeature GetContactsInArea { get; } = AServerFeature()
            .AvailableOn(Open.FromVersion(4, 8, 0, 0));

        public IServerFeature LocalizedAddressTermSuggestions { get; } = AServerFeature()
            .AvailableOn(Gw.FromVersion(20, 2, 0, 10750));

        public ServerFeatureSet(IServerTypeProvider serverTypeProvider, ISession session)
            : base(serverTypeProvider, session)
        {
            // Set is static, so this instance becomes the one that every Requires rule of every
            // instance evaluates against; until this line runs, those rules yield false.
            Set = this;
        }
    }
}
