/*
 * Declares asynchronous storage and lookup of view objects per ObjectTypeName. This includes the
 * record GUIDs inside a view, favorite states and acknowledgement of view sync operations.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization.Operation;

namespace DorvaLin.Core.Storage.Common.DatabaseHandler
{
    public interface IViewObjectDatabaseHandler
    {
        Task<IViewObjectList> GetViewList(ObjectTypeName objectTypeName);

        Task<IEnumerable<GUID>> GetRecordGuidsInView(ObjectTypeName objectTypeName, GUID gguid, string searchTerm);

        /// <summary>
        /// The paged overload places page and entriesPerPage before searchTerm. Both overloads
        /// return the record GUIDs of one view.
        /// </summary>
        Task<IEnumerable<GUID>> GetRecordGuidsInView(ObjectTypeName objectTypeName, GUID gguid, int page, int entriesPerPage, string searchTerm);

        Task<ViewObject> GetViewObject(ObjectTypeName objectTypeName, GUID guid);

        Task AcknowledgeViewOperations(IEnumerable<SyncOperationBase> viewOperations);

        Task StoreViews(IEnumerable<IViewObject> views);

        Task UpdateViewObject(IViewObject viewObject);

        /// <summary>
        /// Takes view GUIDs as strings, while the lookup members use GUID.
        /// </summary>
        Task RemoveViews(IEnumerable<string> viewGuids);

        Task<FavorizationState> GetViewFavorizationState(ObjectTypeName objectTypeName, GUID viewGuid);

        /// <summary>
        /// Setter counterpart of GetViewFavorizationState, keyed by the same type and GUID.
        /// </summary>
        Task SetViewFavorizationState(ObjectTypeName objectTypeName, GUID guid, FavorizationState favorizationState);
        Task<IDictionary<GUID, FavorizationState>> GetStateOfViewFavorites(ObjectTypeName objectTypeName);
        /// <summary>
        /// Returns a plain count with no type parameter.
        /// </summary>
        Task<int> GetOfflineViewCount();
    }
}
