/*
 * Sends a distribution list's membership changes to the backend as a secondary save step.
 * IsAssociatedRecordListDirty decides whether there is work to do, and ClearDirty empties both the
 * added and removed record lists. SaveAsync adds all added records first, then removes the removed
 * records, and it does this only when the core object has a GGUID.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Secondary {
   public class SaveAddressListChangesToDistributionListHandler : DataObjectSavingHandlerBase, IDataObjectSecondarySavingHandler {
      private readonly IBackend _backend;

      /// <summary>
      /// No ETag is passed to the backend calls here, so a stale one does no harm.
      /// </summary>
      public bool RequiresUpToDateEtag => false;

      public bool EtagChangesAfterSaving => true;

      public SaveAddressListChangesToDistributionListHandler(IBackend backend) {
         _backend = backend;
      }

      public override Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject) {
         // Accepts every object; IsDirty alone decides whether saving happens.
         return Task.FromResult(true);
      }

      public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject) {
         return savingDataObject.IsAssociatedRecordListDirty;
      }

      public void ClearDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject) {
         savingDataObject.ClearAddedRecords();
         savingDataObject.ClearRemovedRecords();
      }

      public async Task SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken) {
         // If the GGUID is null, nothing is sent.
         if (coreDataObject.GGUID != null && savingDataObject != null) {
            await AddAddresses(coreDataObject, savingDataObject);
            await RemoveAddresses(coreDataObject, savingDataObject);
         }
      }

      private async Task AddAddresses(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject) {
         if (savingDataObject.AddedRecords.Any()) {
            // All additions go in one call; for example, three added records become a single call
            // with three GUIDs, and an empty list makes no call.
            await _backend.AddAddressToDistributionList(coreDataObject.GGUID, savingDataObject.AddedRecords.Select(c => new GUID(c.GGUID)));
         }
      }

      private async Task RemoveAddresses(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject) {
         foreach (var record in savingDataObject.RemovedRecords) {
            // Each removal is its own awaited call, made in list order, so an exception stops the
            // remaining removals.
            await _backend.DeleteAddressFromDistributionList(coreDataObject.GGUID, record.GGUID);
         }
      }
   }
}
