/*
 * Saves a data object's dirty dependent-object collections to the backend, one collection at a
 * time. For each collection, it awaits every dependent object's OnBeforeSaveAsync concurrently and
 * collects their wrapped data objects into a DataObjectList. That list is sent with the parent's
 * type, GGUID and ETag; the collection is then reset and the object type tracker is told that the
 * dependent type changed.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Secondary
{
   public class SaveDependentObjectsHandler : DataObjectSavingHandlerBase, IDataObjectSecondarySavingHandler
   {
      private readonly IBackend _backend;
      private readonly IObjectTypeTracker _objectTypeTracker;

      public bool RequiresUpToDateEtag
      {
         get { return true; }
      }

      public bool EtagChangesAfterSaving
      {
         get { return true; }
      }

      public SaveDependentObjectsHandler(IBackend backend, IObjectTypeTracker objectTypeTracker)
      {
         _backend = backend;
         _objectTypeTracker = objectTypeTracker;
      }

      public override Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
      {
         // Every object is accepted; IsDirty is what reports whether any collection needs saving.
         return Task.FromResult(true);
      }

      public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
      {
         return coreDataObject.DependentObjects.DirtyDependentObjectCollections.Any();
      }

      public void ClearDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
      {
         foreach (var dependentObjects in coreDataObject.DependentObjects.DirtyDependentObjectCollections)
         {
            dependentObjects.Reset();
         }
      }

      public async Task SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
      {
         // Collections are saved in sequence, so if one fails, the remaining ones are not sent
         // while earlier ones have already been reset.
         foreach (var dependentObjects in coreDataObject.DependentObjects.DirtyDependentObjectCollections)
         {
            await SaveDependentObjectsByType(savingDataObject, dependentObjects, cancellationToken);
         }
      }

      private async Task SaveDependentObjectsByType(ISavingDataObject savingDataObject, ICoreDependentObjects dependentObjects, CancellationToken? cancellationToken)
      {
         // All pre-save hooks must finish before the objects are read again on the next line, so
         // any changes the hooks make end up in the list sent to the backend.
         await Task.WhenAll(dependentObjects.GetObjects(false).Select(dependentObject => dependentObject.OnBeforeSaveAsync()));
         var dataObjectList = new DataObjectList(dependentObjects.GetObjects(false).Select(dependentCoreDataObject => dependentCoreDataObject.WrappedDataObject));
         await _backend.SaveDependentDataObjects(savingDataObject.ObjectTypeName, savingDataObject.GGUID, savingDataObject.ETag, dependentObjects.ObjectType.Name, dataObjectList, cancellationToken);
         // The reset runs only after the backend call returns, so a failed save leaves the
         // collection dirty.
         dependentObjects.Reset();
         // The tracker is notified by the dependent type's name, not the parent's.
         _objectTypeTracker.DataObjectUpdated(dependentObjects.ObjectType.Name);
      }
   }
}
