/*
 * Combines the shared record, metadata and REST contracts into the server-connected backend. It
 * adds members with no counterpart there: journal info and bulk record fetches by GUID lists, a
 * synchronization exchange, favorites, Crafty apps and content packages, subscription checks, mail
 * archiving, database listing, invitations, push registration and file upload. All synchronization
 * methods take an ISyncId. Actions and counter-actions each come as a paged request method paired
 * with an acknowledge method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Tagging;
using LorleRix.DomainEntity.Crafty;
using System.Net.Http;

namespace LorleRix.Backend
{
    /// <summary>
    /// Defines operations on data (table and file data) that are specific to a connection with the data server
    /// </summary>
    public interface IOnlineBackend : IBackend, ICommonBackend, IMetadataBackend, IRestBackend<IOnlineBackend>
    {
        /// <summary>
        /// Neither this method nor GetMultipleDataObjects takes a cancellation token, and both
        /// accept any enumerable of GUIDs.
        /// </summary>
        Task<JournalInfoList> GetJournalInfo(
            ObjectTypeName objectTypeName,
            IEnumerable<GUID> guids);

        Task<DataObjectList> GetMultipleDataObjects(
            ObjectTypeName objectTypeName,
            IEnumerable<GUID> guids);

        /// <summary>
        /// InitializeSynchronization and StartSynchronization have the same parameters, both
        /// default type to SyncType.Full, and both return an ISyncConfiguration.
        /// </summary>
        Task<ISyncConfiguration> InitializeSynchronization(ISyncId syncId, SyncType type = SyncType.Full, CancellationToken? cancellationToken = null);

        Task<ISyncConfiguration> StartSynchronization(ISyncId syncId, SyncType type = SyncType.Full, CancellationToken? cancellationToken = null);

        Task UploadChangesForSynchronization(ISyncId syncId, IEnumerable<SyncChangeBase> changes, CancellationToken? cancellationToken = null);

        /// <summary>
        /// pageNumber defaults to 1. RequestCounterActionsFromSynchronization below takes the same
        /// paging parameter.
        /// </summary>
        Task<SyncOperationSet> RequestActionsFromSynchronization(ISyncId syncId, int pageNumber = 1, CancellationToken? cancellationToken = null);

        Task<SyncOperationSet> RequestCounterActionsFromSynchronization(ISyncId syncId, int pageNumber = 1, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Results are passed as an enumerable of SyncResult.
        /// AcknowledgeCounterActionsToSynchronization is the matching call for counter-actions.
        /// </summary>
        Task AcknowledgeActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results, CancellationToken? cancellationToken = null);

        Task AcknowledgeCounterActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results, CancellationToken? cancellationToken = null);

        Task MassFavorize(ObjectTypeName objectType, IEnumerable<GUID> guids);

        Task<CraftyAppsJson> GetCraftyApps(IEnumerable<string> whitelistedApps, IEnumerable<TargetClient> targetClients, string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<CraftyAppsVersion> GetCraftyAppsVersion(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<StreamWithETag> GetApiContentPackage(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<StreamWithETag> GetWidgetContentPackage(string appId, string widgetId, string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<SubscriptionCheckResult> CheckSubscription(SubscriptionType subscriptionType, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The optional timeout comes after the token, so a caller that sets only a timeout must
        /// pass it by name or supply a token first.
        /// </summary>
        Task<GUID> ArchiveMail(Stream emlContent, ForeignEditPermission foreignEditPermission, CancellationToken? cancellationToken = null, TimeSpan? timeout = null);

        Task<List<DatabaseDescription>> GetServerDatabases(CancellationToken? cancellationToken = null);

        Task<GUID> SendInvitationManagementRequest(InvitationManagementRequest request, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The only synchronous member declared here; it maps one ETag string to another.
        /// </summary>
        string ConvertSyncRecordEtagToBackendRecordEtag(string syncRecordEtag);

        /// <summary>
        /// Overloads ICommonBackend's DeleteDataObject(IDataObject) with a DataObjectTag parameter;
        /// the static type of the argument decides which one is called.
        /// </summary>
        Task DeleteDataObject(DataObjectTag dataObject);

        Task RegisterPushNotifications(string framework, string deviceName, string deviceId, string token, CancellationToken? cancellationToken = null);

        Task UnregisterPushNotifications(string framework, string token, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The file extension is passed separately from the stream, and the call returns a GUID.
        /// </summary>
        Task<GUID> UploadFile(Stream streamToUpload, string fileExtension, CancellationToken? cancellationToken = null);
    }
}
