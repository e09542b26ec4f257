using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Interface
{
    /// <summary>
    /// Server-side operations: bulk reads, synchronization, favouriting, mail archiving and
    /// authentication.
    /// </summary>
    public interface IOnlineBackend : IBackend, ICommonBackend
    {

        /// <summary>
        /// Gets the journal infos.
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="guids">The guids.</param>
        /// <returns></returns>
        Task<JournalInfoList> GetJournalInfo(ObjectTypeName objectTypeName, IEnumerable<GUID> guids);

        /// <summary>
        /// Href "/data/{objectTypes}?guids=['object1','object2']"
        /// </summary>
        /// <param name="objectTypeName">Name of the object type.</param>
        /// <param name="guids">The guids.</param>
        /// <returns></returns>
        Task<DataObjectList> GetMultipleDataObjects(ObjectTypeName objectTypeName, IEnumerable<GUID> guids);

        /// <summary>
        /// Each synchronization step takes the same syncId, which ties the calls to one
        /// synchronization run.
        /// </summary>
        Task<ISyncConfiguration> InitializeSynchronization(ISyncId syncId, SyncType type = SyncType.Full, CancellationToken? cancellationToken = null);

        Task<ISyncConfiguration> StartSynchronization(ISyncId syncId, SyncType type = SyncType.Full, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Sends local changes to the server for the run identified by syncId.
        /// </summary>
        Task UploadChangesForSynchronization(ISyncId syncId, IEnumerable<SyncChangeBase> changes, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Page numbers start at 1; later pages are fetched by raising pageNumber.
        /// </summary>
        Task<SyncOperationSet> RequestActionsFromSynchronization(ISyncId syncId, int pageNumber = 1, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Counter actions use their own paging and are acknowledged separately from ordinary
        /// actions.
        /// </summary>
        Task<SyncOperationSet> RequestCounterActionsFromSynchronization(ISyncId syncId, int pageNumber = 1, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Acknowledge the success or failure of actions previously received
        /// from the server and locally carried out.
        /// </summary>
        /// <param name="results">Results of actions carried out locally</param>
        Task AcknowledgeActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Counterpart of AcknowledgeActionsToSynchronization for results of counter actions.
        /// </summary>
        Task AcknowledgeCounterActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Adds a collection of data objects to the favorites.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="guids">The guids.</param>
        Task MassFavorize(ObjectTypeName objectType, IEnumerable<GUID> guids);

        Task<SubscriptionCheckResult> CheckSubscription(SubscriptionType subscriptionType, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The optional timeout limits how long the upload of the mail content may take.
        /// </summary>
        Task<GUID> ArchiveMail(Stream emlContent, ForeignEditPermission foreignEditPermission, CancellationToken? cancellationToken = null, TimeSpan? timeout = null);

        /// <summary>
        /// Asks the server for the list of available databases.
        /// </summary>
        /// <returns></returns>
        Task<List<DatabaseDescription>> GetServerDatabases(CancellationToken? cancellationToken = null);

        Task<GUID> SendInvitationManagementRequest(InvitationManagementRequest request, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Empty strings are the defaults for database name and language code.
        /// </summary>
        Task<string> DoNtlmWindowsAuthenticationAsync(string databaseName = "", string languageCode = "", CancellationToken? cancellationToken = null);

        /// <summary>
        /// Sync responses and ordinary record calls use different etag formats, so an etag has to
        /// be converted before being compared.
        /// </summary>
        string ConvertSyncRecordEtagToBackendRecordEtag(string syncRecordEtag);

        Task DeleteDataObject(DataObjectTag dataObject);
    }
}
