namespace LorleRix.Backend.Interface.Server.Feature
{
    /// <summary>
    /// One entry for each server capability that the client checks before using it.
    /// </summary>
    public interface IServerFeatureSet
    {

        /// <summary>
        /// Ask for the LicensedModules(Tag) in response to the userself resource
        /// </summary>
        IServerFeature LicensedModulesInUserSelf { get; }

        /// <summary>
        /// Ask for Properties while querying data
        /// </summary>
        IServerFeature PropertyLoading { get; }

        /// <summary>
        /// suggestValues for general metadata contain rawValues instead of values/caption
        /// </summary>
        IServerFeature SuggestValuesWithRawValuesInMetadata { get; }

        /// <summary>
        /// StringTree-SuggestValues in metadata consist of level-infos and not the default format
        /// </summary>
        IServerFeature StringTreeSuggestValuesInMetadata { get; }

        /// <summary>
        /// Multiple linkroles are contained in metadata
        /// </summary>
        IServerFeature MultipleLinkRolesInMetadata { get; }

        /// <summary>
        /// MultipleLinkRoles-Features available on the server
        /// </summary>
        IServerFeature MultipleLinkRoles { get; }

        /// <summary>
        /// server supports differentiating the role when creating new links
        /// </summary>
        IServerFeature LinkCreationWithRoles { get; }

        /// <summary>
        /// server supports differentiating the role when Deleting existing links
        /// </summary>
        IServerFeature LinkDeletionWithRoles { get; }

        /// <summary>
        /// server supports differentiating the role when Querying links
        /// </summary>
        IServerFeature LinkQueryingWithRoles { get; }

        /// <summary>
        /// Server offers primaryLink-Support when loading DataRecords
        /// </summary>
        IServerFeature PrimaryLinkLoading { get; }

        /// <summary>
        /// parentEtags for primary links economize on getChanges-Requests locally, that do not need to be sent when the Parent-Etags are already contained in the sync-response
        /// </summary>
        IServerFeature SyncReturnsPrimaryLinkParents { get; }

        /// <summary>
        /// Server supports linkRoles when SynchronizingLinks
        /// </summary>
        IServerFeature SyncReturnsLinkRoles { get; }

        /// <summary>
        /// Server supports Save of DataObjecs without a synchronization taking place beforehand
        /// </summary>
        IServerFeature DataObjectSavingWithoutQuickSync { get; }

        /// <summary>
        /// Server supports getting Favorization-Status for Documents
        /// </summary>
        IServerFeature DocumentViewFavorization { get; }

        /// <summary>
        /// Server supports the SuggestLimit for views and dossiers
        /// </summary>
        IServerFeature ServerSideViewLimitEnforcement { get; }

        /// <summary>
        /// Server supports sync settings getting changed queried through API
        /// </summary>
        IServerFeature SyncSettings { get; }

        /// <summary>
        /// Server supports web apps
        /// </summary>
        IServerFeature HostedWebApps { get; }

        /// <summary>
        /// Server supports lazy api access e.g. /api/hostedWebApp/[app-id]/api-manager
        /// </summary>
        IServerFeature WebAppLazyApiAccess { get; }

        /// <summary>
        /// The corporate group dossier is supported.
        /// </summary>
        IServerFeature CorporateGroupDossier { get; }

        /// <summary>
        /// The dossier getters in the collections accept the types parameter. 
        /// </summary>
        IServerFeature CollectionDossierSupportsTypeFiltering { get; }

        /// <summary>
        /// Available when conflicts can be checked through smart search.
        /// </summary>
        IServerFeature ConflictCheckingThroughSmartSearch { get; }

        /// <summary>
        /// Header X-ZALDETOR-File-Extension is supported and used for uploading files.
        /// </summary>
        IServerFeature UsesFileExtensionHeaderWhenUploading { get; }

        /// <summary>
        /// The server supports sending ?load=image for data objects. 
        /// </summary>
        IServerFeature LoadImageForDataObject { get; }

        /// <summary>
        /// The server supports duplicate address checking for app.
        /// </summary>
        IServerFeature AddressDuplicateCheck { get; }

        /// <summary>
        /// The server supports localized address suggestions for App and Common.Backend.
        /// </summary>
        IServerFeature LocalizedAddressTermSuggestions { get; }

        /// <summary>
        /// Server supports geochecking contacts in an area.
        /// </summary>
        IServerFeature GetContactsInArea { get; }
    }
}
