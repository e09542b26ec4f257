/*
 * Declares the local offline backend. On top of the IStorage calls, it manages offline data
 * objects, favorites and their favorization state, offline files keyed by object type, GUID and
 * file id, views, app icons and the sync configuration. Several members form pairs: store, read
 * and remove offline files, or get and set view favorization state.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Synchronization;

namespace LorleRix.Backend.Interface
{
    public interface ILocalBackend : ICommonBackend, IStorage
    {
        /// <summary>
        /// This overload sits beside IStorage.StoreLoginData(ILoginData), so here the caller passes
        /// no login data.
        /// </summary>
        Task StoreLoginData();

        Task ClearOfflineData();

        Task InitializeMetadataDatabase();

        Task CreateDataObjectWithGuid(IDataObject dataObject, GUID gguid);

        Task RemoveDataObject(IDataObject dataObject);

        Task RefreshDataObject(IDataObject dataObject, bool forceOverwriteExistingChanges = false);

        Task<bool> HasPendingChanges();

        Task<bool> IsFavorite(GUID gguid, ObjectTypeName objectTypeName);
        /// <summary>
        /// The query defaults to null, so filtering the favorites is optional.
        /// </summary>
        Task<DataObjectList> GetFavoriteDataObjects(ObjectTypeName objectTypeName, Query query = null);
        Task<IDictionary<GUID, FavorizationState>> GetFavoriteDataRecordGuids(ObjectTypeName objectTypeName);

        Task<IDictionary<GUID, FavorizationState>> GetFavoriteViewGuidStatePairs(ObjectTypeName objectTypeName);

        Task SetDataObjectFavorizationInProgress(IDataObject dataObject);

        ICrossPlatformFile GetOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId);
        
        Task StoreOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId, ICrossPlatformFile file);

        Task RemoveOfflineFiles(ObjectTypeName objectTypeName, GUID gguid);

        Task<bool> HasPendingFileUpdate(ObjectTypeName objectTypeName, GUID gguid, string fileId);

        Task<Stream> GetAppIcon(string appId, int width, int height);

        Task UpdateView(IViewObject viewObject);

        Task<IViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID guid);

        Task<int> GetOfflineViewCount();

        Task SetViewFavorizationState(ObjectTypeName objectTypeName, GUID guid, FavorizationState favorizationState);

        Task<ISyncConfiguration> GetSyncConfiguration();
    }
}
