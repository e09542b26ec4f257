/*
 * Uploads the changed contents of formatted text fields through a dedicated backend endpoint. The
 * dirty set lives on the saving data object, which IsDirty and ClearDirty read and clear. Each
 * dirty field's file is wrapped in a GenericFileStreamProvider and sent under its key. When the
 * server lacks the endpoint, SaveAsync sends nothing and still completes normally.
 */
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Storage;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Secondary
{
   public class SaveFormattedTextFieldsHandler : DataObjectSavingHandlerBase, IDataObjectSecondarySavingHandler
   {
      private readonly IBackend _backend;
      private readonly IServerFeatureSet _serverFeatureSet;

      public bool RequiresUpToDateEtag
      {
         get { return false; }
      }

      public bool EtagChangesAfterSaving
      {
         get { return true; }
      }

      public SaveFormattedTextFieldsHandler(IBackend backend, IServerFeatureSet serverFeatureSet)
      {
         _backend = backend;
         _serverFeatureSet = serverFeatureSet;
      }

      public override Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
      {
         return Task.FromResult(true);
      }

      public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
      {
         return savingDataObject.HasDirtyFormattedTextFields;
      }

      public void ClearDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject)
      {
         savingDataObject.ClearDirtyFormattedTextFields();
      }

      public async Task SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken)
      {
         // Without the endpoint, no upload happens and no exception is thrown.
         if (_serverFeatureSet.FormattedTextFieldEndpoint.IsAvailable)
         {
            // Fields are uploaded one after another, so a failure stops the remaining uploads.
            foreach (var formattedTextField in savingDataObject.DirtyFormattedTextFields)
            {
               var streamProvider = new GenericFileStreamProvider(formattedTextField.Value.File);
               // Each upload passes the field's own ETag rather than the object's ETag.
               await _backend.UpdateFormattedFieldContent(savingDataObject.ObjectTypeName, savingDataObject.GGUID, formattedTextField.Key, streamProvider, formattedTextField.Value.ETag, cancellationToken);
            }
         }
      }
   }
}
