/*
 * Declares contracts only: a local backend that extends the common backend, and a set of
 * calculators that the local side exposes. The backend interface covers storing, refreshing and
 * removing data objects, paged local reads, favorization state for objects and views, per-object
 * files, pending-change checks and the sync configuration. Objects are addressed throughout by an
 * object type name plus a GUID. The calculators module groups duration, dossier and
 * opportunity-position calculators behind one interface with get-only properties.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.Storage.Common.Backend {
    /// <summary>
    /// Every member returns a Task except GetDependentTypes, GetOfflineFile and the inherited
    /// ICommonBackend members, so most callers must await.
    /// </summary>
    public interface ILocalBackend : ICommonBackend {
        System.Threading.Tasks.Task ClearOfflineData();
        System.Collections.Generic.IReadOnlyCollection<ObjectTypeName> GetDependentTypes(ObjectTypeName objectTypeName);
        /// <summary>
        /// A caller that omits the paging arguments asks for page 1 with 50 entries per page.
        /// </summary>
        System.Threading.Tasks.Task<DataObjectList> GetLocalDataObjects(ObjectTypeName objectTypeName, int page = 1, int entriesPerPage = 50);
        /// <summary>
        /// Creation takes the GUID as a separate argument, while updates take only the object.
        /// </summary>
        System.Threading.Tasks.Task StoreCreatedDataObject(IDataObject dataObject, GUID gguid);
        System.Threading.Tasks.Task StoreUpdatedDataObject(IDataObject dataObject);
        /// <summary>
        /// A dependent object is tied to its parent by the parent's type name and GUID, not by a
        /// reference to the parent object.
        /// </summary>
        System.Threading.Tasks.Task StoreUpdatedDependentDataObject(ObjectTypeName parentObjectTypeName, GUID parentGguid, IDataObject dataObject);
        System.Threading.Tasks.Task RemoveDataObject(ObjectTypeName objectTypeName, GUID guid);
        /// <summary>
        /// With the defaults, a caller passes no dependent objects and does not ask for existing
        /// changes to be overwritten.
        /// </summary>
        System.Threading.Tasks.Task RefreshDataObject(IDataObject dataObject, System.Collections.Generic.IReadOnlyDictionary<ObjectTypeName, IDataObjectList> dependentDataObjects = null, bool forceOverwriteExistingChanges = false);
        System.Threading.Tasks.Task<bool> HasPendingChanges();
        System.Threading.Tasks.Task<bool> IsDataObjectCreatePending(ObjectTypeName objectTypeName, GUID gguid);
        System.Threading.Tasks.Task<FavorizationState> GetDataObjectFavorizationState(ObjectTypeName objectTypeName, GUID gguid);
        /// <summary>
        /// The query defaults to null, so callers can ask for favorites without a filter.
        /// </summary>
        System.Threading.Tasks.Task<DataObjectList> GetFavoriteDataObjects(ObjectTypeName objectTypeName, LorleRix.DomainEntity.Query.Query query = null);
        /// <summary>
        /// Data-record and view favorites come back as separate dictionaries, each mapping a GUID
        /// to its favorization state.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.IDictionary<GUID, FavorizationState>> GetFavoriteDataRecordGuids(ObjectTypeName objectTypeName);
        System.Threading.Tasks.Task<System.Collections.Generic.IDictionary<GUID, FavorizationState>> GetFavoriteViewGuidStatePairs(ObjectTypeName objectTypeName);
        System.Threading.Tasks.Task SetDataObjectFavorizationInProgress(IDataObject dataObject);
        System.Threading.Tasks.Task<bool> HasOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId);
        /// <summary>
        /// Unlike HasOfflineFile, this returns the file synchronously.
        /// </summary>
        ICrossPlatformFile GetOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId);
        System.Threading.Tasks.Task StoreOfflineFile(ObjectTypeName objectTypeName, GUID gguid, string fileId, ICrossPlatformFile file);
        /// <summary>
        /// Takes no fileId, so it addresses files by object type and GUID alone.
        /// </summary>
        System.Threading.Tasks.Task RemoveOfflineFiles(ObjectTypeName objectTypeName, GUID gguid);
        System.Threading.Tasks.Task<bool> HasPendingFileUpdate(ObjectTypeName objectTypeName, GUID gguid, string fileId);
        System.Threading.Tasks.Task UpdateView(IViewObject viewObject);
        System.Threading.Tasks.Task<int> GetOfflineViewCount();
        System.Threading.Tasks.Task<FavorizationState> GetViewFavorizationState(ObjectTypeName objectTypeName, GUID viewGuid);
        System.Threading.Tasks.Task SetViewFavorizationState(ObjectTypeName objectTypeName, GUID guid, FavorizationState favorizationState);
        System.Threading.Tasks.Task<ISyncConfiguration> GetSyncConfiguration();
    }
}
namespace DorvaLin.Core.Storage.Common.Calculators {
    public interface ICalendarDurationCalculator {
        /// <summary>
        /// Takes the start and end instants and returns the duration as a TimeSpan through a Task.
        /// </summary>
        System.Threading.Tasks.Task<System.TimeSpan> CalculateAsync(System.DateTime start, System.DateTime end);
    }
    public interface IDossierDataObjectCalculator {
        IDataObject CreateDossierDataObject(IDataObject dataObject);
    }
    public interface ILocalCalculators {
        /// <summary>
        /// Each calculator is reached through a get-only property of this grouping interface.
        /// </summary>
        ICalendarDurationCalculator CalendarDurations {
            get;
        }
        IDossierDataObjectCalculator DossierDataObjects {
            get;
        }
        IOpportunityPositionRecalculator OpportunityPositions {
            get;
        }
    }
    public interface IOpportunityPositionRecalculator {
        /// <summary>
        /// Each recalculation takes the starting position item, the field that changed and its new
        /// decimal value, and returns an IDataObject.
        /// </summary>
        IDataObject RecalculatePosition(IDataObject initialPositionItem, FieldName changedField, decimal newValue);
        IDataObject RecalculatePositionWithDifferentCurrency(IDataObject initialPositionItem, FieldName changedField, decimal newValue);
        /// <summary>
        /// The product variant also needs the product's purchase price.
        /// </summary>
        IDataObject RecalculateProductPosition(IDataObject initialPositionItem, FieldName changedField, decimal newValue, decimal productPurchasePrice);
        /// <summary>
        /// The custom price and rebate default to null, so a caller that omits them leaves the
        /// price and discount steps out.
        /// </summary>
        IDataObject RecalculateQuantityWithSalesObjects(IDataObject initialPositionItem, decimal newQuantity, decimal productPurchasePrice, decimal? customPrice = null, decimal? customRebate = null);
    }
}
