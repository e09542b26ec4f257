/*
 * Uploads or deletes an address's image as a secondary save step, keyed on the saving object's
 * GGUID. It handles only Address objects that carry a stream provider, and that provider also
 * serves as the dirty flag: ClearDirty sets it to null. A DeleteImageStreamProvider selects
 * deletion. Any other provider is uploaded along with the object's ETag and a MIME type from
 * StreamSavingHelpers. In both cases the cached image for that GGUID is cleared afterwards.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Stream;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Secondary {
   public class SaveAddressImageHandler : DataObjectSavingHandlerBase, IDataObjectSecondarySavingHandler {
      private readonly IBackend _backend;
      private readonly IImageProviders _imageProviders;

      /// <summary>
      /// The upload passes the saving object's ETag, so that ETag must be current.
      /// </summary>
      public bool RequiresUpToDateEtag => true;

      public bool EtagChangesAfterSaving => true;

      public SaveAddressImageHandler(IBackend backend, IImageProviders imageProviders) {
         _backend = backend;
         _imageProviders = imageProviders;
      }

      public override Task<bool> CanHandleAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject) {
         return Task.FromResult((savingDataObject.ObjectTypeName == ObjectTypeNames.Address)
                                && (savingDataObject.StreamProvider != null));
      }

      public bool IsDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject) {
         return savingDataObject.StreamProvider != null;
      }

      public void ClearDirty(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject) {
         savingDataObject.StreamProvider = null;
      }

      public async Task SaveAsync(ICoreDataObject coreDataObject, ISavingDataObject savingDataObject, CancellationToken? cancellationToken) {
         // A delete provider marks a deletion request rather than content to upload, so it must be
         // checked before taking the upload branch.
         if (savingDataObject.StreamProvider is DeleteImageStreamProvider) {
            /* Deleting image. */
            await _backend.DeleteAddressImage(savingDataObject.GGUID, null);
         } else {
            /* Assume save operation. */
            await _backend.UploadAddressImage(
               savingDataObject.GGUID,
               savingDataObject.StreamProvider,
               StreamSavingHelpers.ResolveMimeType(savingDataObject.StreamProvider),
               savingDataObject.ETag,
               null
            );
         }

         // This runs after either branch has finished, so the cache entry for the GGUID is dropped
         // only once the backend call has completed without throwing.
         await _imageProviders.AddressImages.ClearCachedAsync(savingDataObject.GGUID);
      }
   }
}
