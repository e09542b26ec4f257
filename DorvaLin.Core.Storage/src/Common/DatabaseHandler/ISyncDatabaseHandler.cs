/*
 * Declares asynchronous access to sync state: the sync id, last sync time, metadata values, stored
 * type names, pending changes and the stored sync configuration.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.Common.DatabaseHandler
{
    public interface ISyncDatabaseHandler
    {
        Task<string> GetSyncId();
        /// <summary>
        /// The result is a nullable DateTime, so the absence of a value can be represented.
        /// </summary>
        Task<DateTime?> GetLastSyncTime();
        Task ResetSyncTime();
        Task UpdateSyncTime();

        Task<string> GetMetadataValue(string metadataKey);

        Task<IEnumerable<ObjectTypeName>> GetStoredObjectTypeNames();

        Task<bool> HasPendingChanges();
        /// <summary>
        /// Unlike HasPendingChanges, this is scoped to a single object by type and GUID.
        /// </summary>
        Task<bool> IsDataObjectCreatePending(ObjectTypeName objectTypeName, GUID gguid);

        Task<IEnumerable<SyncChangeBase>> GetChangesForSync();

        Task StoreSyncConfiguration(ISyncConfiguration syncConfiguration);
        Task<ISyncConfiguration> GetSyncConfiguration();

    }
}
